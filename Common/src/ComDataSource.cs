/*
 * Keeps a process-wide registry of data sources keyed by string. GetDataSource returns the first
 * value, in dictionary enumeration order, whose runtime type is exactly T, or null when none
 * matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    public abstract class ComDataSource
    {
        public static Dictionary<string, ComDataSource> Sources { get; } = new Dictionary<string, ComDataSource>();

        public static T GetDataSource<T>() where T : ComDataSource
        {
            var filtered = Sources.Where(p => p.Value.GetType().Equals(typeof(T)));
            return filtered.Any() ? filtered.First().Value as T : default;
        }
    }
}
