using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using TorreRio.Core.Infrastructure.DependencyManagement;
using TorreRio.Core.Models;
using TorreRio.Core.Services.Platforms;

namespace TorreRio.Core.Infrastructure
{
    /// <summary>
    /// The process-wide engine: the container built from every IDependencyRegistrar in the loaded
    /// assemblies, and the settings objects, each loaded once and shared by the loops and the pages.
    /// </summary>
    public class EngineContext
    {
        private static readonly object _lock = new object();
        private static EngineContext _current;

        private readonly IContainer _container;
        private readonly Dictionary<Type, ISettings> _settings = new Dictionary<Type, ISettings>();

        #region [constructor]

        private EngineContext()
        {
            var builder = new ContainerBuilder();
            var registrars = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(GetLoadableTypes)
                .Where(t => typeof(IDependencyRegistrar).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (IDependencyRegistrar)Activator.CreateInstance(t))
                .OrderBy(r => r.Order);
            foreach (var registrar in registrars)
            {
                registrar.Register(builder);
            }
            _container = builder.Build();
        }

        #endregion

        #region [static]

        /// <summary>
        /// Created on first use, since a job or a receiver can be the first code to run.
        /// </summary>
        public static EngineContext Current
        {
            get
            {
                lock (_lock)
                {
                    return _current ?? (_current = new EngineContext());
                }
            }
        }

        /// <summary>
        /// A running engine is kept.
        /// </summary>
        public static EngineContext Initialize()
        {
            return Current;
        }

        private static IEnumerable<Type> GetLoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        #endregion

        #region [properties]

        public ApplicationSettings ApplicationSettings => GetSettings<ApplicationSettings>();
        public ApplicationDiagnosticsSendSMS ApplicationDiagnosticsSendSMS => GetSettings<ApplicationDiagnosticsSendSMS>();
        public ApplicationDiagnosticsReadSMS ApplicationDiagnosticsReadSMS => GetSettings<ApplicationDiagnosticsReadSMS>();
        public ApplicationDiagnosticsRunRequestQueue ApplicationDiagnosticsRunRequestQueue => GetSettings<ApplicationDiagnosticsRunRequestQueue>();
        public ApplicationDiagnosticsLog ApplicationDiagnosticsLog => GetSettings<ApplicationDiagnosticsLog>();

        #endregion

        #region [methodes]

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        private T GetSettings<T>() where T : class, ISettings, new()
        {
            lock (_settings)
            {
                if (!_settings.TryGetValue(typeof(T), out var settings) || settings == null)
                {
                    settings = Resolve<ISettingsService>().GetSettings<T>().GetAwaiter().GetResult();
                    _settings[typeof(T)] = settings;
                }
                return (T)settings;
            }
        }

        #endregion
    }
}
