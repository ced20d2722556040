// Part of the stand-in for the Rhino host program (not rebuilt: a plain stand-in that lets the plug-in run).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Eto;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;

namespace Rhino.Runtime.InProcess
{
    public class RhinoCore : IDisposable
    {
        public RhinoCore() : this(null) { }

        /// <summary>
        /// Rhino starts a full in-process instance here. This stub ignores args, sets up a headless
        /// Eto platform and main window only the first time, and then creates a new empty document
        /// that becomes the active one.
        /// </summary>
        public RhinoCore(string[] args)
        {
            if (RhinoEtoApp.MainWindow == null)
            {
                Platform platform = new EtoStandInPlatform();
                Platform.Initialize(platform);
                new Application(platform);
                RhinoEtoApp.MainWindow = new Form { Title = "Rhino" };
            }
            RhinoDoc.Create(null);
        }

        /// <summary>
        /// Only shuts the plug-ins down, whereas Rhino's Dispose also shuts down the in-process
        /// instance.
        /// </summary>
        public void Dispose() => PlugIn.Shutdown();
    }
}

namespace Rhino.UI
{
    public static class RhinoEtoApp
    {
        public static Window MainWindow { get; internal set; }
    }

    // Eto platform whose handlers draw nothing: each is a proxy that keeps the values set on it.
    class EtoStandInPlatform : Platform
    {
        public override string ID => "RhinoStandIn";

        public EtoStandInPlatform()
        {
            foreach (Type type in typeof(Widget).Assembly.GetExportedTypes().Where(t => t.IsInterface && !t.ContainsGenericParameters && typeof(Widget.IHandler).IsAssignableFrom(t)))
                Add(type, () => new HandlerProxy(type).GetTransparentProxy());
        }
    }

    class HandlerProxy : RealProxy
    {
        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public HandlerProxy(Type type) : base(type)
        {
            mValues["Enabled"] = true;
            mValues["Visible"] = !typeof(Window.IHandler).IsAssignableFrom(type);
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            string name = call.MethodName;
            object result = null;
            if (name.StartsWith("set_"))
                Set(name.Substring(4), call.Args[0]);
            else if (name.StartsWith("get_") && mValues.TryGetValue(name.Substring(4), out result)) { }
            else if (name == "Show")
                Set("Visible", true);
            else if (name == "Close")
                Set("Visible", false);
            else if (name == "ShowModal")
                Console.Out.WriteLine("Dialog \"" + (mValues.TryGetValue("Title", out object title) ? title : "") + "\" shown; nothing was clicked.");
            if (result == null && returnType.IsValueType && returnType != typeof(void))
                result = Activator.CreateInstance(returnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        // Like a real platform: a changed value X raises the widget's XChanged through its callback.
        void Set(string property, object value)
        {
            mValues.TryGetValue(property, out object old);
            mValues[property] = value;
            mValues.TryGetValue("Widget", out object widget);
            object callback = widget == null ? null : typeof(Widget).GetMethod("GetCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(widget, null);
            MethodInfo raise = callback?.GetType().GetMethod("On" + property + "Changed");
            if (raise != null && !Equals(old, value))
                raise.Invoke(callback, new object[] { widget, EventArgs.Empty });
        }
    }
}
