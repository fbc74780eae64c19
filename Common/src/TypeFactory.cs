/*
 * Builds classes at run time with Reflection.Emit and copies objects into them so that chosen
 * value-type properties become nullable. MakeNullable reads the properties of the first item's
 * type and maps each to a nullable or unchanged type. CreateType then defines a new dynamic
 * assembly and type, with a public default constructor and one field-backed property per entry.
 * Every item's values are copied into a new instance, with default values left unset for items
 * flagged empty. Types not implementing IRequestedCode pass through untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Efir.DataHub.Models.Models;
using RennoTra.Models;

namespace Common;

public static class TypeFactory
{
	private const TypeAttributes MODEL_ATTRIBUTES = TypeAttributes.AutoClass |
	                                                TypeAttributes.Class |
	                                                TypeAttributes.Public |
	                                                TypeAttributes.BeforeFieldInit;

	/// <summary>
	/// FamANDAssem | Family equals MethodAttributes.Public (2 | 4 = 6), so the constructor and the
	/// non-virtual accessors are public.
	/// </summary>
	private const MethodAttributes CONSTRUCTOR_ATTRIBUTES = MethodAttributes.FamANDAssem |
	                                                        MethodAttributes.Family |
	                                                        MethodAttributes.RTSpecialName |
	                                                        MethodAttributes.SpecialName;

	private const MethodAttributes PROPERTY_ATTRIBUTES = MethodAttributes.FamANDAssem |
	                                                     MethodAttributes.Family |
	                                                     MethodAttributes.HideBySig |
	                                                     MethodAttributes.SpecialName;

	/// <summary>
	/// Property names of IPagingBase are left out of generated types; _excludeFromNullable lists
	/// names that keep their original type.
	/// </summary>
	private static readonly HashSet<string> _excludeFromType = typeof(IPagingBase).GetPropertyNames().ToHashSetInvariant();

	private static readonly HashSet<string> _excludeFromNullable = typeof(ICheckIdentifier).GetPropertyNames().ToHashSetInvariant();

	/// <summary>
	/// Only these exact types and enums are wrapped in Nullable&lt;&gt;; an int? property is not
	/// int, so it is never wrapped twice.
	/// </summary>
	private static readonly HashSet<Type> _nullableTypes = new Type[]
	{
		typeof(DateTime),
		typeof(bool),
		typeof(int),
		typeof(long),
		typeof(double),
		typeof(decimal),
		typeof(short),
	}.ToHashSet();

	/// <summary>
	/// Each call defines a new run-only dynamic assembly in the current AppDomain, so a type name
	/// can be generated again without clashing; the assembly cannot be saved and stays loaded.
	/// </summary>
	public static Type CreateType( this IEnumerable<( string Name, Type Type )> properties,
	                               string                                       typeName,
	                               Type                                         baseType = null )
	{
		var tName       = new AssemblyName(typeName);
		var dynamicModule = AppDomain.CurrentDomain
			.DefineDynamicAssembly(tName, AssemblyBuilderAccess.Run)
			.DefineDynamicModule("MainModule");
		var typeBuilder = baseType == null
			? dynamicModule.DefineType(typeName, MODEL_ATTRIBUTES)
			: dynamicModule.DefineType(typeName, MODEL_ATTRIBUTES, baseType);

		typeBuilder.DefineDefaultConstructor(CONSTRUCTOR_ATTRIBUTES);

		foreach ( var (name, type) in properties )
		{
			typeBuilder.CreateProperty(name, type);
		}

		return typeBuilder.CreateType();
	}

	/// <summary>
	/// The type derives from TBaseClass and is named after it with a Gen suffix.
	/// </summary>
	public static Type CreateType<TBaseClass>( this IEnumerable<( string Name, Type Type )> propertiesSource )
		=> CreateType( propertiesSource, typeof(TBaseClass).Name + "Gen", typeof(TBaseClass) );

	public static IEnumerable<object> MakeNullable<T>( this IEnumerable<T> source )
		=> MakeNullable( source.Cast<object>(), typeof(T) );

	public static IEnumerable<object> MakeNullable( this IEnumerable<object> source, Type tableType )
	{
		if ( !typeof(IRequestedCode).IsAssignableFrom( tableType ) )
			return source;

		// The first item's runtime type keeps properties of derived types; an empty source falls
		// back to tableType.
		var sourceType     = source.FirstOrDefault()?.GetType() ?? tableType;
		var retypedPropsList = sourceType.GetProperties().Select( v => v.MakeNullableType() )
		                                   .Where( v => !_excludeFromType.Contains( v.Name ) )
		                                   .ToList();
		
		var modelType      = retypedPropsList.Select( v => (v.Name, v.Type) ).CreateType( tableType.Name + "Gen" );
		var retypedProps   = modelType.GetPropertiesDict();
		var origProps      = sourceType.GetPropertiesDict();

		return source.Select( r =>
		             {
		                 var model   = Activator.CreateInstance( modelType );
						 // For an item flagged IsEmpty, values equal to their original type's
						 // default are not copied and stay null: Count 0 becomes null, while Count
						 // 5 is copied.
						 var isEmpty = r is IRequestedCode { IsEmpty: true };
						 retypedPropsList.ForEach( v =>
						                  {
							                  var value = r.GetPropertyValue( v.Name, origProps );

										      if ( !isEmpty || !origProps[v.Name].PropertyType.IsUnderlyingDefaultValue( value ))
							                    model.SetPropertyValue(v.Name, value, retypedProps);
						                  } );
		                 return model;
		             } )
		             .ToList();
	}

	private static ( string Name, Type Type ) MakeNullableType( this PropertyInfo pi )
		=> pi.IsNullable()
			? (pi.Name, typeof(Nullable<>).MakeGenericType(pi.PropertyType))
			: (pi.Name, pi.PropertyType);

	private static bool IsNullable( this PropertyInfo pi )
		=> ( _nullableTypes.Contains( pi.PropertyType ) || pi.PropertyType.IsEnum )
		   && !_excludeFromNullable.Contains( pi.Name );

	/// <summary>
	/// Compares with the non-nullable type's default (0, false, DateTime.MinValue); for reference
	/// types only null counts as default.
	/// </summary>
	private static bool IsUnderlyingDefaultValue( this Type t, object value )
	{
		var underlyingType = Nullable.GetUnderlyingType( t ) ?? t;
		
		if ( !underlyingType.IsValueType ) 
			return value is null;
	
		return Activator.CreateInstance( underlyingType ).Equals( value );
	}

	/// <summary>
	/// Each property is backed by a private field named with a leading underscore.
	/// </summary>
	private static void CreateProperty( this TypeBuilder tb, string propertyName, Type propertyType )
	{
		var fieldBuilder = tb.DefineField( string.Format( "_{0}", propertyName ), propertyType, FieldAttributes.Private );
		var propertyBuilder = tb.DefineProperty( propertyName, PropertyAttributes.HasDefault, propertyType, null );
		var methodBuilder = tb.CreateGetProperty( fieldBuilder, propertyName, propertyType );
		var methodBuilder2 = tb.CreateSetProperty( fieldBuilder, propertyName, propertyType );
		propertyBuilder.SetGetMethod( methodBuilder );
		propertyBuilder.SetSetMethod( methodBuilder2 );
	}

	private static MethodBuilder CreateGetProperty( this TypeBuilder tb, FieldBuilder fieldBuilder, string propertyName,
	                                                Type                                    propertyType )
	{
		var method           = tb.DefineMethod( String.Concat( "get_", propertyName ), PROPERTY_ATTRIBUTES, propertyType, Type.EmptyTypes );
		var ilGenerator = method.GetILGenerator();
		// The getter loads this, loads the field and returns.
		ilGenerator.Emit( OpCodes.Ldarg_0 );
		ilGenerator.Emit( OpCodes.Ldfld, fieldBuilder );
		ilGenerator.Emit( OpCodes.Ret );
		return method;
	}

	private static MethodBuilder CreateSetProperty( this TypeBuilder tb, FieldBuilder fieldBuilder,
	                                                string              propertyName, Type propertyType )
	{
		// The emitted setter stores its argument in the backing field and returns.
		var setPropertyMethodBuilder = tb.DefineMethod( String.Concat( "set_", propertyName ), PROPERTY_ATTRIBUTES, null, new[] { propertyType } );
		var ilGenerator              = setPropertyMethodBuilder.GetILGenerator();
		var modelEquals              = ilGenerator.DefineLabel();
		var exit                     = ilGenerator.DefineLabel();
		ilGenerator.MarkLabel( modelEquals );
		ilGenerator.Emit( OpCodes.Ldarg_0 );
		ilGenerator.Emit( OpCodes.Ldarg_1 );
		ilGenerator.Emit( OpCodes.Stfld, fieldBuilder );
		ilGenerator.Emit( OpCodes.Nop );
		ilGenerator.MarkLabel( exit );
		ilGenerator.Emit( OpCodes.Ret );
		return setPropertyMethodBuilder;
	}
}
