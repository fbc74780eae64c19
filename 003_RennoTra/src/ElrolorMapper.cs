/*
 * Wraps AutoMapper with one configuration per process. It is built on first use from every Profile
 * subclass in the executing assembly and shared by all instances, and each instance creates its
 * own IMapper from it.
 */
using AutoMapper;
using RennoTra.SystemEx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace RennoTra
{
    public class ElrolorMapper : IEfirMapper
    {
        static readonly Type _profileType = typeof(Profile);
        static readonly Lazy<MapperConfiguration> _mapperConfiguration =
            new Lazy<MapperConfiguration>(() => new MapperConfiguration(Configure), LazyThreadSafetyMode.ExecutionAndPublication);
        readonly IMapper _mapper;

        public ElrolorMapper()
        {
            _mapper = _mapperConfiguration.Value.CreateMapper();
        }

        /// <summary>
        /// Read only when the shared configuration is built, so it must be set before the first
        /// ElrolorMapper is created; later changes have no effect.
        /// </summary>
        public static Func<Type, object> Resolver { get; set; }

        public TDestination Map<TDestination>(object source)
        {
            return _mapper.Map<TDestination>(source);
        }

        public IEnumerable<TDestination> MapCollection<TDestination>(IEnumerable<object> source)
        {
            // Each item is mapped by its own runtime type; a null source gives null.
            return source?.Select(v => _mapper.Map<TDestination>(v)).ToList();
        }

        /// <summary>
        /// Maps the whole sequence as IEnumerable&lt;TSource&gt;. The cast to
        /// IEnumerable&lt;object&gt; relies on covariance, so typeDestination must be a reference
        /// type.
        /// </summary>
        public IEnumerable<object> MapCollection<TSource>(IEnumerable<TSource> source, Type typeDestination)
        {
            return (IEnumerable<object>) _mapper.Map(source, typeof(IEnumerable<TSource>),
                typeof(IEnumerable<>).MakeGenericType(typeDestination));
        }

        static void Configure(IMapperConfigurationExpression cfg)
        {
            cfg.ConstructServicesUsing(Resolver);

            Assembly.GetExecutingAssembly().GetTypes().Where(_profileType.IsAssignableFrom)
                .ForEach(cfg.AddProfile);
        }
    }
}
