/*
 * Forwards the Tools action to the rendering engine: each Execute logs the click, builds a TOOLS
 * packet with the formatter and sends it through the rendering-engine channel, and any exception
 * is logged as fatal and leads to a UI relaunch.
 */
using System;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.ViewModels.Commands
{
    public class ToolsCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        public ToolsCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;

            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("Fatal Error: " + e.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Instance.LogMessage("ToolsCommand clicked", LogLevel.Info);

                // No license or control check runs first, unlike the lock, reboot and service
                // commands, so the packet goes out every time the command executes.
                string PacketToBeSent = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.TOOLS);

                ChauffeurToRenderingEngine.SendMsgToRenderingEngine(PacketToBeSent);
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage("Fatal Error: " + e.Message, LogLevel.Fatal);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI);
            }
        }

    }
}
