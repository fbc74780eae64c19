/*
 * Registers the add-in's worksheet functions and commands with Excel through
 * ExcelDna.Registration. RegisterAll first installs a handler that turns unhandled exceptions into
 * #N/A, then registers functions and then commands. Functions come from two sources: the static
 * functions ExcelDna finds, and public instance methods marked with ExcelFunctionAttribute in the
 * exported assemblies. Each instance method is wrapped in an expression-tree lambda that opens an
 * Autofac lifetime scope on EfirContainer.Container, resolves the method's declaring type, calls
 * the method and disposes the scope in a finally block. Both kinds of attribute get a help topic
 * built from the docs URI and the lowercased function name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Autofac;
using RennoTra.Models;
using ExcelDna.Integration;
using ExcelDna.Registration;

namespace RennoTra
{
  /// <summary>
  ///   Прередактировать кастомные атрибуты к функциям и регистрация функций в Excel.
  /// </summary>
  internal class Registrator
  {
    private readonly IAppSettings _appSettings;
    private readonly Uri _docsUri;

    public Registrator(IAppSettings appSettings, Uri docsUri)
    {
      _appSettings = appSettings;
      _docsUri = docsUri;
    }

    public void RegisterAll()
    {
      // An exception that escapes a registered function shows in the cell as #N/A instead of
      // propagating to Excel.
      ExcelIntegration.RegisterUnhandledExceptionHandler(
        delegate(object exception) { return ExcelError.ExcelErrorNA; }
      );

      RegisterExcelFunctions();
      RegisterExcelCommands();
    }


    /// <summary>Регистрации функций Excel при загрузке</summary>
    private void RegisterExcelFunctions()
    {
      var staticFunctions = GetStaticFunctions();
      var instanceFunctions = GetInstanceFunctions();

      // Both lists are sent to Excel in one call. The static list is lazy and is enumerated here,
      // while the instance list is already materialized by ToList.
      ExcelRegistration.RegisterFunctions(staticFunctions.Concat(instanceFunctions));
    }

    private void RegisterExcelCommands()
    {
      ExcelRegistration.RegisterCommands(ExcelRegistration.GetExcelCommands());
    }


    /// <summary>Редактировние атрибутов функций</summary>
    /// <returns>Статические функции</returns>
    private IEnumerable<ExcelFunctionRegistration> GetStaticFunctions()
    {
      return ExcelRegistration.GetExcelFunctions()
        .Select(delegate(ExcelFunctionRegistration registration)
        {
          // The attribute is changed in place and the same object is returned. Its Name is set to
          // itself, so for static functions only HelpTopic actually changes.
          registration.FunctionAttribute =
            GetUpdatedExcelFunctionAttribute(registration.FunctionAttribute.Name, registration.FunctionAttribute);

          return registration;
        })
        .Where(f => f.FunctionAttribute != null && !f.FunctionAttribute.IsHidden);
    }


    private IEnumerable<ExcelFunctionRegistration> GetInstanceFunctions()
    {
      // GetCustomAttribute is called with inherit false, so only attributes declared on the method
      // itself count. Hidden functions are skipped.
      return ExcelIntegration.GetExportedAssemblies()
        .SelectMany(assembly => assembly.GetTypes())
        .SelectMany(type => type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
        .Where(m =>
        {
          var e = m.GetCustomAttribute<ExcelFunctionAttribute>(false);

          return e != null && !e.IsHidden;
        })
        .Select(method => WrapMethod(method))
        .ToList();
    }

    /// <summary>
    ///   Обёртка метода экземпляра в регистрацию функции Excel
    /// </summary>
    private ExcelFunctionRegistration WrapMethod(MethodInfo method)
    {
      // BeginLifetimeScope sits inside the expression tree, so it runs on every Excel call of the
      // function, not once at registration.
      var beginLifetimeScopeMethod = GetBeginLifetimeScopeMethod();

      var beginScopeExpression = Expression.Call(
        Expression.Constant(EfirContainer.Container), // начало жизни компонент
        beginLifetimeScopeMethod
      );

      var expression = CreateUsingExpression(beginScopeExpression, method);

      // параметры нашего метода
      var parameters = method.GetParameters().Select(p => new ExcelParameterRegistration(p));

      // сбор аттрибутов
      var attribute = GetUpdatedExcelFunctionAttribute(method.Name, method.GetCustomAttribute<ExcelFunctionAttribute>(false));

      // The parameter registrations come from the same ParameterInfo list that
      // CreateUsingExpression turns into lambda parameters, so names and types match.
      return new ExcelFunctionRegistration(expression, attribute, parameters);
    }

    /// <summary>
    /// Вернуть блок кода заавтофаченный компонент и утилизацией IDisposable
    /// </summary>
    private static LambdaExpression CreateUsingExpression(Expression getScope, MethodInfo method)
    {
      if (method == null) throw new System.ArgumentNullException(nameof(method));
      if (method.DeclaringType == null) throw new ArgumentNullException(nameof(method.DeclaringType));

      var iDisposable = typeof(IDisposable);
      var iDisposableDispose = iDisposable.GetMethod("Dispose");

      if (iDisposableDispose == null) throw new InvalidOperationException();
      // The variable is typed IDisposable so that the finally block can call Dispose. It is cast
      // back to ILifetimeScope for Resolve.
      var scope = Expression.Variable(
        iDisposable, "scope"); // объект с котрой ведем работу

      var getScopeCast = Expression.Convert(getScope, iDisposable);

      var setScopeAssign = Expression.Assign(scope, getScopeCast);

      // через рефлексию получаем метод
      var resolveMethod = GetGenericResolveMethod(method.DeclaringType);

      var resolveMethodParameter = Expression.Convert(scope, typeof(ILifetimeScope));
      var resolveBody = Expression.Call(null, resolveMethod, resolveMethodParameter);

      // у нашего метода может быть несколько параметров
      var parameters = method.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToList();
      // For example, for C.Foo(double x) the lambda is (double x) => { try { scope =
      // BeginLifetimeScope(); return scope.Resolve<C>().Foo(x); } finally { if (scope != null)
      // scope.Dispose(); } }.
      var methodBody = Expression.Call(resolveBody, method, parameters);

      // условное выражение if (scope != null) scope.Dispose();
      var callDispose = Expression.IfThen(
        Expression.NotEqual(scope, Expression.Constant(null)),
        Expression.Call(scope, iDisposableDispose)
      );

      // The assignment is inside the try block. If BeginLifetimeScope throws, scope keeps its
      // default null and the check in finally skips Dispose.
      var tryBlock = Expression.TryFinally(Expression.Block(setScopeAssign, methodBody), callDispose);

      var all = Expression.Block(new[] { scope }, tryBlock);
      // The lambda takes the method's name. Its return type is the method's return type, because
      // methodBody is the last expression of the try block.
      return Expression.Lambda(all, method.Name, parameters);
    }

    /// <summary>Настройки атрибутов</summary>
    private ExcelFunctionAttribute GetUpdatedExcelFunctionAttribute(string name, ExcelFunctionAttribute attribute)
    {
      // AbsoluteUri is joined to the name with no separator added. A base ending in "docs/" with
      // the name "GetRate" gives a topic ending in "docs/getrate".
      attribute.HelpTopic = _docsUri.AbsoluteUri + name.ToLowerInvariant();
      attribute.Name = name;

      return attribute;
    }

    /// <summary>
    /// Проверка наличия функции Resolve в компонентах autofac
    /// </summary>
    private static MethodInfo GetGenericResolveMethod(Type type)
    {
      // This selects the single-argument generic Resolve<T> extension. MakeGenericMethod then
      // binds T to the declaring type of the wrapped method.
      var resolveMethodDefinition = typeof(ResolutionExtensions)
        .GetMethods(BindingFlags.Public | BindingFlags.Static)
        .FirstOrDefault(m =>
          m.Name == "Resolve" && m.IsGenericMethodDefinition && m.GetParameters().Length == 1);

      if (resolveMethodDefinition == null)
        throw new ApplicationException("could not find ResolutionExtensions.Resolve method");

      return resolveMethodDefinition.MakeGenericMethod(type);
    }

    /// <summary>
    /// Проверка наличия функции BeginLifetimeScope
    /// </summary>
    private static MethodInfo GetBeginLifetimeScopeMethod()
    {
      // Only the parameterless overload is accepted; it creates a new child scope of the
      // container.
      var result = typeof(ILifetimeScope)
        .GetMethods(BindingFlags.Public | BindingFlags.Instance)
        .FirstOrDefault(m => m.Name == "BeginLifetimeScope" && m.GetParameters().Length == 0);

      if (result == null)
        throw new ApplicationException("could not find ILifetimeScope.BeginLifetimeScope method");

      return result;
    }
  }
}
