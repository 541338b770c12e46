using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.MarkersEditor.ViewModels;

namespace ZenteRix.Tests.P033
{
    public class MarkerEditorViewModelTests
    {
        [Fact]
        public void AMarkerNeedsALabelAndBothEndsInsideTheSession()
        {
            var editor = new MarkerEditorViewModel { CompositeSession = SessionFrom(1000, 9000) };
            editor.Label = "Pit entry";
            editor.StartTime = 2000;
            editor.EndTime = 2000;
            Assert.True(editor.CheckValid());

            editor.Label = string.Empty;
            Assert.False(editor.CheckValid());

            editor.Label = "Pit entry";
            editor.EndTime = 9500;
            Assert.False(editor.CheckValid());
        }

        private static ICompositeSessionController SessionFrom(long start, long end)
        {
            var session = DispatchProxy.Create<ICompositeSessionController, Session>();
            ((Session)(object)session).Values = new Dictionary<string, object> { ["get_StartTime"] = start, ["get_EndTime"] = end };
            return session;
        }

        /// <summary>
        /// Answers the composite session's getters from a dictionary; anything else returns the default.
        /// </summary>
        public class Session : DispatchProxy
        {
            public IDictionary<string, object> Values { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (Values.TryGetValue(targetMethod.Name, out var value))
                {
                    return value;
                }

                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }
}
