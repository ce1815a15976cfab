using System;
using System.Windows;
using ViewerUI.Models;
using ViewerUI.Stores;
using ViewerUI.ViewModels;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.SystemKeyboardEventsCapturer;

namespace ViewerUI
{
    /// <summary>
    /// The viewer starts here, with the session's arguments from the rendering engine: it builds
    /// the session, the link to the engine and the main window, then launches the engine.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor = new RenderingEngineMsgsProcessor();
                SessionDetails SessionDetails = new SessionDetails(e, RenderingEngineMsgsProcessor);
                ViewerUIStates ViewerUIStates = new ViewerUIStates(RenderingEngineMsgsProcessor);
                NavigationStore NavigationStore = new NavigationStore();
                NavigationStore.CurrentViewModel = new LoadingSplashViewModel();
                ChauffeurToRenderingEngine ChauffeurToRenderingEngine = new ChauffeurToRenderingEngine(RenderingEngineMsgsProcessor);
                CrashHandler.CreateInstance(ChauffeurToRenderingEngine, RenderingEngineMsgsProcessor);

                // The window exists before the view model, which closes it when the session
                // configuration cannot be fetched; the viewer then ends.
                bool IsMainWindowClosed = false;
                MainWindow = new MainWindow();
                MainWindow.Closed += (s, a) => IsMainWindowClosed = true;
                MainViewModel MainViewModel = new MainViewModel(NavigationStore, SessionDetails, ViewerUIStates, RenderingEngineMsgsProcessor, ChauffeurToRenderingEngine);
                if (IsMainWindowClosed)
                {
                    Shutdown();
                    return;
                }

                MainWindow.DataContext = MainViewModel;
                MainWindow.Show();
                MainViewModel.LaunchRenderingEngine();
                SystemKeyboardEventsCapturer.AttachKeyboardHook(MainViewModel);
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }
    }
}
