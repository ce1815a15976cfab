/*
 * Maps a chosen quick-launch option to its protocol token and sends it to the rendering engine,
 * but only while the viewer holds control. Execute checks permission with ViewerPermissions, then
 * asks GetQuickLaunchCommand for the token. It wraps the token with CommToRenderingEngineFormatter
 * under the QuickLaunch event and passes it to ChauffeurToRenderingEngine. A null token means no
 * message is sent.
 */
#region NameSpaces

using Serilog;
using System;
using ViewerUI.Models;
using ViewerUI.Resources;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

#endregion NameSpaces

namespace ViewerUI.ViewModels.Commands
{
    /// <summary>
    /// Sends a message at most once per Execute call and keeps no state between calls, apart from
    /// the three services passed in.
    /// </summary>
    internal class QuickLaunchCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;

        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        private readonly ViewerPermissions ViewerPermissions;

        public QuickLaunchCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, ViewerPermissions ViewerPermissions)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;
                this.ViewerPermissions = ViewerPermissions;
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }

        /// <summary>
        /// Converts the command parameter to its ProtocolDefinitions token through a one-to-one
        /// switch. The only other result is null, which is returned for an enum value with no case
        /// and also after an exception has gone to the crash handler. Execute relies on null, not
        /// an empty string, as the signal to skip sending.
        /// </summary>
        private string GetQuickLaunchCommand(object QuickOption)
        {
            try
            {
                // The object parameter is unboxed here. A null parameter, or one that is not the
                // enum, throws and goes to the catch, which returns null.
                switch ((QuickLaunchCommands)QuickOption)
                {
                    // Each case returns its token unchanged. Adding a new menu option needs a case
                    // here, or else it falls to the default and nothing is sent.
                    case QuickLaunchCommands.AddRemovePrograms:
                        return ProtocolDefinitions.QO_AddRemovePrograms;

                    case QuickLaunchCommands.CommandPrompt:
                        return ProtocolDefinitions.QO_CommandPrompt;

                    case QuickLaunchCommands.ComputerManagement:
                        return ProtocolDefinitions.QO_ComputerManagement;

                    case QuickLaunchCommands.ControlPanel:
                        return ProtocolDefinitions.QO_ControlPanel;

                    case QuickLaunchCommands.DeviceManager:
                        return ProtocolDefinitions.QO_DeviceManager;

                    case QuickLaunchCommands.DisplaySettings:
                        return ProtocolDefinitions.QO_DisplaySettings;

                    case QuickLaunchCommands.EventViewer:
                        return ProtocolDefinitions.QO_EventViewer;

                    case QuickLaunchCommands.FileShareManagement:
                        return ProtocolDefinitions.QO_FileShareManagement;

                    case QuickLaunchCommands.Firewall:
                        return ProtocolDefinitions.QO_Firewall;

                    case QuickLaunchCommands.GroupPolicyEditor:
                        return ProtocolDefinitions.QO_GroupPolicyEditor;

                    case QuickLaunchCommands.NSLookup:
                        return ProtocolDefinitions.QO_NSLookup;

                    case QuickLaunchCommands.NetworkConnections:
                        return ProtocolDefinitions.QO_NetworkConnections;

                    case QuickLaunchCommands.PerformanceMonitor:
                        return ProtocolDefinitions.QO_PerformanceMonitor;

                    case QuickLaunchCommands.Registry:
                        return ProtocolDefinitions.QO_Registry;

                    case QuickLaunchCommands.Services:
                        return ProtocolDefinitions.QO_Services;

                    case QuickLaunchCommands.SystemInformation:
                        return ProtocolDefinitions.QO_SystemInformation;

                    case QuickLaunchCommands.SystemProperties:
                        return ProtocolDefinitions.QO_SystemProperties;

                    case QuickLaunchCommands.TaskManager:
                        return ProtocolDefinitions.QO_TaskManager;

                    // Tokens from here down are returned the same way; a given option reaches only
                    // its own case.
                    case QuickLaunchCommands.SystemMonitor:
                        return ProtocolDefinitions.QO_SystemMonitor;

                    case QuickLaunchCommands.Terminal:
                        return ProtocolDefinitions.QO_Terminal;

                    case QuickLaunchCommands.PowerStatistics:
                        return ProtocolDefinitions.QO_PowerStatistics;

                    case QuickLaunchCommands.SystemHelp:
                        return ProtocolDefinitions.QO_SystemHelp;

                    case QuickLaunchCommands.Software:
                        return ProtocolDefinitions.QO_Software;

                    case QuickLaunchCommands.CharacterMap:
                        return ProtocolDefinitions.QO_CharacterMap;

                    case QuickLaunchCommands.SystemContacts:
                        return ProtocolDefinitions.QO_SystemContacts;

                    case QuickLaunchCommands.ImageMounter:
                        return ProtocolDefinitions.QO_ImageMounter;

                    case QuickLaunchCommands.SessionProperty:
                        return ProtocolDefinitions.QO_SessionProperty;

                    case QuickLaunchCommands.SystemDisk:
                        return ProtocolDefinitions.QO_SystemDisk;

                    case QuickLaunchCommands.LanguageSelector:
                        return ProtocolDefinitions.QO_LanguageSelector;

                    case QuickLaunchCommands.SystemLog:
                        return ProtocolDefinitions.QO_SystemLog;

                    case QuickLaunchCommands.FileShareProperty:
                        return ProtocolDefinitions.QO_FileShareProperty;

                    // As above, the token is returned unchanged; the QuickLaunch event wrapper is
                    // added later by the formatter in Execute.
                    case QuickLaunchCommands.ActivityMonitor:
                        return ProtocolDefinitions.QO_ActivityMonitor;

                    case QuickLaunchCommands.DiskUtility:
                        return ProtocolDefinitions.QO_DiskUtility;

                    case QuickLaunchCommands.NetworkPreference:
                        return ProtocolDefinitions.QO_NetworkPreference;

                    case QuickLaunchCommands.DisplayPreference:
                        return ProtocolDefinitions.QO_DisplayPreference;

                    case QuickLaunchCommands.EnergySaver:
                        return ProtocolDefinitions.QO_EnergySaver;

                    case QuickLaunchCommands.SecurityPrivacy:
                        return ProtocolDefinitions.QO_SecurityPrivacy;

                    case QuickLaunchCommands.SharingPreference:
                        return ProtocolDefinitions.QO_SharingPreference;

                    case QuickLaunchCommands.ConsoleLog:
                        return ProtocolDefinitions.QO_ConsoleLog;

                    case QuickLaunchCommands.SystemTerminal:
                        return ProtocolDefinitions.QO_SystemTerminal;

                    // Catches enum values outside the named cases, such as a number cast to the
                    // enum, and logs them instead of sending.
                    default:
                        Logger.Error("Unhandled QuickLaunch Option");
                        // Returning null tells Execute to log and send nothing.
                        return null;
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                // After the crash handler runs, null keeps Execute from sending.
                return null;
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                Logger.Info("Quick Launch Option clicked");

                // The option is mapped only when control is held, so without control
                // GetQuickLaunchCommand is never called.
                if(ViewerPermissions.CheckIfControlAvailable())
                {
                    string QuickLaunchCommand = GetQuickLaunchCommand(parameter);

                    // Only a non-null token is formatted and sent; otherwise the failure is logged
                    // a second time here.
                    if (QuickLaunchCommand != null)
                    {
                        string FormedProtocol = CommToRenderingEngineFormatter.FormSendDataProtocol(UIEventsToRenderingEngine.QuickLaunch, QuickLaunchCommand);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(FormedProtocol);
                    }
                    else
                        Logger.Error("GetQuickLaunchCommand returned empty");
                }
                else
                {
                    // Without control, the click is logged and ignored, and the user sees no
                    // notice from this method.
                    Logger.Error("Permission not available for the action performed");
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
        }
    }
}
