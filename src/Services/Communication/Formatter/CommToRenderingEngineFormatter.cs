/*
 * Builds the JSON text sent to the rendering engine and parses the JSON it sends back. Each Form
 * method fills one of the small data classes below and serializes it with Newtonsoft.Json. Under
 * default settings, JSON keys match the C# property names exactly and enum values are written as
 * numbers. If any step throws, a Form method passes the exception to the crash handler and returns
 * an empty string, and the parser returns a default ReceivedMsgDataStruct.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Services.Communication.Formatter
{
    /// <summary>
    /// Serialized shape of a toolbar command: the message type plus the command value.
    /// </summary>
    internal class OnCommandClick
    {
        public MESSAGE_TYPE eMessageType { get; set; }
        public ViewModels.Commands.COMMAND eCommand { get; set; }
    }

    internal class OnSendEvent
    {
        public MESSAGE_TYPE eMessageType { get; set; }
        public UIEventsToRenderingEngine eEvent { get; set; }
    }

    /// <summary>
    /// Carries a free-form string payload with the event, tagged as MESSAGE_TYPE.Data_Passing.
    /// </summary>
    internal class OnSendData
    {
        public MESSAGE_TYPE eMessageType { get; set; }
        public UIEventsToRenderingEngine eEvent { get; set; }
        public string Message { get; set; }
    }

    internal class CrashData
    {
        public string SharingStartedTime { get; set; }
        public int UIProcessID { get; set; }
    }

    /// <summary>
    /// The lowercase and snake_case property names become the JSON keys exactly as written, so
    /// renaming a property changes the message format.
    /// </summary>
    internal class EnterAdminCredentialsRequest
    {
        public int requestCode { get; set; }
        public string requestMessage { get; set; }
        public EnterAdminCredentialsData requestData { get; set; }
    }

    internal class EnterAdminCredentialsData
    {
        public string domain_name { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string public_key { get; set; }
    }

    /// <summary>
    /// Holds one decoded incoming message; the constructor's defaults remain for any key that is
    /// missing from the JSON.
    /// </summary>
    public class ReceivedMsgDataStruct 
    {
        public ReceivedMsgDataStruct()
        {
            eMessageType = MESSAGE_TYPE.Default_Message_Type;
            eViewerEvent = UIEventsFromRenderingEngine.DefaultUIEventsFromRenderingEngine;
            Message = string.Empty;
            MessageFromHandle = IntPtr.Zero;
        }
        public MESSAGE_TYPE eMessageType { get; set; }
        public UIEventsFromRenderingEngine eViewerEvent { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The initializer runs before the constructor body, which then assigns the same zero value
        /// again.
        /// </summary>
        public IntPtr MessageFromHandle { get; set; } = IntPtr.Zero;
    }

    public class CommToRenderingEngineFormatter
    {
        /// <summary>
        /// Tags the command as MESSAGE_TYPE.UI_Interaction, so the output has the form
        /// {"eMessageType":n,"eCommand":m}, with both enums written as numbers.
        /// </summary>
        public string FormOnCommandClickProtocol(ViewModels.Commands.COMMAND eCommand)
        {
            string MessageString = string.Empty;
            try
            {
                var ofCommandClick = new OnCommandClick()
                {
                    eMessageType = MESSAGE_TYPE.UI_Interaction,
                    eCommand = eCommand
                };
                MessageString = JsonConvert.SerializeObject(ofCommandClick);
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

            return MessageString;
        }

        public string FormSendEventProtocol(UIEventsToRenderingEngine eEvent)
        {
            string MessageString = string.Empty;
            try
            {
                var ofSendEvent = new OnSendEvent()
                {
                    eMessageType = MESSAGE_TYPE.Event_Passing,
                    eEvent = eEvent
                };
                MessageString = JsonConvert.SerializeObject(ofSendEvent);
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

            return MessageString;
        }

        /// <summary>
        /// Message is written as a JSON string value, so the serializer escapes any quotes or
        /// backslashes in it rather than letting them break the outer JSON.
        /// </summary>
        public string FormSendDataProtocol(UIEventsToRenderingEngine eEvent, string Message)
        {
            string MessageString = string.Empty;
            try
            {
                var ofSendData = new OnSendData()
                {
                    eMessageType = MESSAGE_TYPE.Data_Passing,
                    eEvent = eEvent,
                    Message = Message
                };
                MessageString = JsonConvert.SerializeObject(ofSendData);
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

            return MessageString;
        }

        /// <summary>
        /// Produces only the flat credential object, without the request code and message wrapper
        /// that FormEnterAdminCredentialsRequestProtocol adds; the caller passes the user name and
        /// password already encrypted.
        /// </summary>
        public string FormEnterAdminCredentialsDataProtocol( string DomainName, string EncryptedUserName, string EncryptedPassword, string ViewerPublicKey)
        {
            string MessageString = string.Empty;
            try
            {
                var ofEnterAdminCredentialsData = new EnterAdminCredentialsData()
                {
                    domain_name = DomainName,
                    username = EncryptedUserName,
                    password = EncryptedPassword,
                    public_key = ViewerPublicKey
                };
                MessageString = JsonConvert.SerializeObject(ofEnterAdminCredentialsData);
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

            return MessageString;
        }

        /// <summary>
        /// Nests the same credential object under requestData, producing
        /// {"requestCode":...,"requestMessage":...,"requestData":{"domain_name":...,"username":...,"password":...,"public_key":...}}.
        /// </summary>
        public string FormEnterAdminCredentialsRequestProtocol(int RequestCode, string RequestMessage, string DomainName, string EncryptedUserName, string EncryptedPassword, string ViewerPublicKey)
        {
            string MessageString = string.Empty;
            try
            {
                var ofEnterAdminCredentialsData = new EnterAdminCredentialsData()
                {
                    domain_name = DomainName,
                    username = EncryptedUserName,
                    password = EncryptedPassword,
                    public_key = ViewerPublicKey
                };

                var ofEnterAdminCredentialsRequest = new EnterAdminCredentialsRequest()
                {
                     requestCode = RequestCode,
                     requestMessage = RequestMessage,
                     requestData= ofEnterAdminCredentialsData
                };

                MessageString = JsonConvert.SerializeObject(ofEnterAdminCredentialsRequest);
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

            return MessageString;
        }

        /// <summary>
        /// SharingStartedTime is passed through unchanged as a string; this method imposes no
        /// format on it.
        /// </summary>
        public string FormCrashDataProtocol(string SharingStartedTime, int UIProcessID)
        {
            string MessageString = string.Empty;
            try
            {
                var ofCrashData = new CrashData() 
                {
                    SharingStartedTime = SharingStartedTime,
                    UIProcessID = UIProcessID,
                };

                MessageString = JsonConvert.SerializeObject(ofCrashData);
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }

            return MessageString;
        }

        public ReceivedMsgDataStruct ParseReceivedMsgFromRenderingEngine(string Message)
        {
            try
            {
                //parse the messageFrom json string
                JObject dict = JObject.Parse(Message);

                var ReceivedMsgData = new ReceivedMsgDataStruct();

                // Each key is optional and checked separately, so a message carrying only
                // eMessageType still parses, with the other fields left at their defaults.
                if (dict.ContainsKey("eMessageType"))
                {
                    ReceivedMsgData.eMessageType = dict["eMessageType"].ToObject<MESSAGE_TYPE>();
                }
                if (dict.ContainsKey("eViewerEvent"))
                {
                    ReceivedMsgData.eViewerEvent = dict["eViewerEvent"].ToObject<UIEventsFromRenderingEngine>();
                }
                if (dict.ContainsKey("Message"))
                {
                    ReceivedMsgData.Message = dict["Message"].ToObject<string>();
                }
                if (dict.ContainsKey("MessageFromHandle"))
                {
                    // The handle arrives as hexadecimal text; for example, "1A2B" becomes 0x1A2B,
                    // which is 6699, before it is wrapped in an IntPtr.
                    var HandleHex = dict["MessageFromHandle"].ToObject<string>();
                    // Convert.ToInt32 with base 16 throws a FormatException on text that is not
                    // hexadecimal, and the catch below handles it.
                    ReceivedMsgData.MessageFromHandle = new IntPtr(Convert.ToInt32(HandleHex, 16));
                }
                return ReceivedMsgData;
            }
            catch (Exception Ex)
            {
                // Returns a fresh default instance, so callers receive a non-null result even
                // after a parse error.
                CrashHandler.CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
                return new ReceivedMsgDataStruct();
            }
        }
    }
}
