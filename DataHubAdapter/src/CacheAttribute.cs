using System;

namespace DataHubAdapter
{
    /// <summary>
    /// Атрибут для кеширования метода (добавление в параметры ключа внешних файлов - для контроллера Textfiles)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CacheableAttribute : Attribute
    {
        /// <summary>
        /// Имя кешируемого метода
        /// </summary>
        public string Method { get; set; }
    }

    /// <summary>
    /// Атрибут для кеширования метода (дополнительное запрошенрие всех данных запроса - для контроллера MetaData>MapValues)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CacheRequestAllAttribute : Attribute
    {
        /// <summary>
        /// Names of request properties that are cleared before sending, so one call fetches every
        /// value for them.
        /// </summary>
        public CacheRequestAllAttribute(params string[] requestPropertyNames)
        {
            RequestPropertyNames = requestPropertyNames;
        }

        /// <summary>
        /// Имена свойств, которые участвуют в расформировании ключа Кеша
        /// </summary>
        public string[] RequestPropertyNames { get; }
    }

    /// <summary>
    /// Атрибут для кеширования метода с исключением свойств, которые участвуют при расформировании ключа Кеша (для контроллера BridaZo>RepoRate)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CacheExcludeFromKeyAttribute : Attribute
    {
        /// <summary>
        /// Names of request properties left out of the cache key, so requests that differ only in
        /// these share one cached entry.
        /// </summary>
        public CacheExcludeFromKeyAttribute(params string[] requestPropertyNames)
        {
            RequestPropertyNames = requestPropertyNames;
        }

        /// <summary>
        /// Имена свойств, которые не участвуют в расформировании ключа Кеша
        /// </summary>
        public string[] RequestPropertyNames { get; }
    }
}
