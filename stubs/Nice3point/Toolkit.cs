// Small working replacement for Nice3point.Revit.Toolkit, written from the project's calls: the base classes
// of the commands and of the application, the Revit context, and a handler that runs an action for Revit.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Nice3point.Revit.Toolkit
{
    /// <summary>The Revit session the add-in runs in, set when the application or a command starts.</summary>
    public static class Context
    {
        public static UIApplication UiApplication { get; internal set; }
        public static Autodesk.Revit.ApplicationServices.Application Application => UiApplication.Application;
        public static UIDocument UiDocument => UiApplication.ActiveUIDocument;
        public static Document Document => UiDocument?.Document;
    }
}

namespace Nice3point.Revit.Toolkit.External
{
    public abstract class ExternalCommand : IExternalCommand
    {
        public ExternalCommandData ExternalCommandData { get; private set; }
        public UIApplication UiApplication => ExternalCommandData.Application;
        public UIDocument UiDocument => UiApplication.ActiveUIDocument;
        public Document Document => UiDocument?.Document;

        public abstract void Execute();

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ExternalCommandData = commandData;
            Context.UiApplication = commandData.Application;
            Execute();
            return Result.Succeeded;
        }
    }

    public abstract class ExternalApplication : IExternalApplication
    {
        public UIControlledApplication Application { get; private set; }
        public UIApplication UiApplication => Application.UiApplication;

        public abstract void OnStartup();

        public virtual void OnShutdown() { }

        public Result OnStartup(UIControlledApplication application)
        {
            Application = application;
            Context.UiApplication = application.UiApplication;
            OnStartup();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            OnShutdown();
            return Result.Succeeded;
        }
    }
}

namespace Nice3point.Revit.Toolkit.External.Handlers
{
    /// <summary>Runs an action where the Revit API may be called; the stand-in host is always there.</summary>
    public class ActionEventHandler
    {
        public void Raise(Action<UIApplication> action) => action(Context.UiApplication);
    }
}
