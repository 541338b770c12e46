using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using System.Reflection;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Client.Platform.Data.Functions;
using ZenteRix.Plugins.FunctionEditor;
using ZenteRix.Plugins.FunctionEditor.Controllers;
using ZenteRix.Plugins.FunctionEditor.Factories;

namespace ZenteRix.Tests.P027
{
    /// <summary>
    /// The function editor's controller makes a new FDL function, checks it with its FDL validator and builds it
    /// through the program's function service (SQL Race's FDL# grammar and the C# compiler); code that does not
    /// compile comes back as build errors. The schedulers run at once; no view is shown, and no dialog is asked for
    /// (the dialog provider names WPF types, so none is given).
    /// </summary>
    public class FunctionEditorControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
        /// removes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "function-editor-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void NewFunctionIsCheckedAndBuiltThroughTheFunctionServiceAndBadCodeGivesBuildErrors()
        {
            var constants = new FunctionConstants();
            // The service takes its constants folder from the fake's ConstantsFolderPath, which
            // keeps its files under the temp folder.
            var service = new FunctionService(Fake<IAtlasEnvironmentInfoProvider>.Create(("ConstantsFolderPath", folder)), constants);
            // Both schedulers are immediate, so a build runs and FunctionBuildFinished is raised
            // before BuildSelectedFunction returns.
            var schedulers = Fake<IDispatcherSchedulerProvider>.Create(("Dispatcher", ImmediateScheduler.Instance), ("TaskPool", ImmediateScheduler.Instance));
            using var controller = new FunctionEditorController(service, Fake<IViewFactory>.Create(), new SignalBus(), Fake<ILogger>.Create(),
                new FunctionDefinitionControllerFactory(), new FunctionValidatorFactory(), new NameGenerator(), schedulers, null,
                constants, new FunctionsFactory(constants));
            IFunctionBuildResults buildResults = null;
            controller.FunctionBuildFinished += (s, e) => buildResults = e.BuildResults;

            // $vCar:Chassis refers to a parameter. Valid code builds with no errors, and the
            // broken expression must give at least one.
            Assert.Empty(Build(controller, "return ($vCar:Chassis > 100) * 2;", ref buildResults).Errors);
            Assert.NotEmpty(Build(controller, "return $vCar:Chassis +* ;", ref buildResults).Errors);
        }

        [Fact]
        public void FunctionDeletedWhileItBuildsStillReportsTheBuild()
        {
            var constants = new FunctionConstants();
            // A HistoricalScheduler holds the task-pool work until Start, so the function can be
            // deleted while its build is pending.
            var taskPool = new HistoricalScheduler();
            var schedulers = Fake<IDispatcherSchedulerProvider>.Create(("Dispatcher", ImmediateScheduler.Instance), ("TaskPool", taskPool));
            using var controller = new FunctionEditorController(new FunctionService(Fake<IAtlasEnvironmentInfoProvider>.Create(("ConstantsFolderPath", folder)), constants),
                Fake<IViewFactory>.Create(), new SignalBus(), Fake<ILogger>.Create(), new FunctionDefinitionControllerFactory(), new FunctionValidatorFactory(),
                new NameGenerator(), schedulers, null, constants, new FunctionsFactory(constants));
            object built = null;
            controller.FunctionBuildFinished += (s, e) => built = e.FunctionDefinition;
            var function = controller.CreateNewFunction();
            controller.SelectedFunctionDefinition = function;

            controller.BuildSelectedFunction();
            // As deleting it does: the list drops it and the selection is cleared.
            controller.FunctionDefinitions.Remove(function);
            controller.SelectedFunctionDefinition = null;
            // The queued build runs only now, after the deletion.
            taskPool.Start();

            // The finished event must still carry the deleted function.
            Assert.Same(function, built);
        }

        /// <summary>
        /// The results are reset first, so a build that raises no event returns null and not the
        /// previous results. This relies on immediate schedulers.
        /// </summary>
        private static IFunctionBuildResults Build(FunctionEditorController controller, string code, ref IFunctionBuildResults buildResults)
        {
            buildResults = null;
            var function = controller.CreateNewFunction();
            ((IFdlFunctionImplementationDefinition)function.ImplementationDefinition).FunctionCode = code;
            controller.SelectedFunctionDefinition = function;
            controller.BuildSelectedFunction();
            return buildResults;
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// An interface whose named properties answer the values given; every other member does nothing.
        /// </summary>
        public class Fake<T> : DispatchProxy
        {
            private Dictionary<string, object> values;

            public static T Create(params (string Name, object Value)[] values)
            {
                var proxy = DispatchProxy.Create<T, Fake<T>>();
                // The proxy is typed as T, so it is cast through object to reach the fake's
                // fields.
                var fake = (Fake<T>)(object)proxy;
                fake.values = new Dictionary<string, object>();
                foreach (var (name, value) in values)
                {
                    fake.values[name] = value;
                }

                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Property getters are named get_X; only getters whose X was given answer a value.
                if (targetMethod.Name.StartsWith("get_", StringComparison.Ordinal) && values.TryGetValue(targetMethod.Name.Substring(4), out var value))
                {
                    return value;
                }

                // Everything else gives its default: a new value-type instance, or null for void
                // and for reference types.
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }
}
