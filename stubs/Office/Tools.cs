// Stand-in for the Office add-in runtime's types that the generated code in ThisAddIn.cs uses: the
// add-in base class, the controls factory, the task pane type and the startup attribute. The
// stand-in Outlook (stubs/Outlook) drives the add-in through Load, GetRibbonExtensibility and
// Unload, in the order the runtime uses; the host's IServiceProvider answers GetHostItem.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public interface CustomTaskPane { }

    /// <summary>The cached-data host; this runtime keeps no cached data, so DataHost is null.</summary>
    public interface IDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    internal sealed class TaskPaneList : List<CustomTaskPane>, CustomTaskPaneCollection
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() => Clear();
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider,
            string primaryCookie, string identifier, object containerComponent) => new TaskPaneList();
    }

    public class OutlookAddInBase
    {
        private readonly IServiceProvider _serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected IDataHost DataHost => null;

        /// <summary>Asks the host's service provider for the host object of the given type.</summary>
        public T GetHostItem<T>(Type type, string cookie) => (T)_serviceProvider.GetService(type);

        public void BeginInit() { }
        public void EndInit() { }

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() => OnStartup();
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        /// <summary>Loads the add-in as the runtime does: Initialize, data bindings, then FinishInitialization (Startup).</summary>
        public void Load()
        {
            Initialize();
            InitializeDataBindings();
            FinishInitialization();
        }

        /// <summary>The ribbon object Office asks the add-in for.</summary>
        public IRibbonExtensibility GetRibbonExtensibility() => CreateRibbonExtensibilityObject();

        /// <summary>Unloads the add-in: OnShutdown (Shutdown).</summary>
        public void Unload() => OnShutdown();
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int number) { }
    }
}
