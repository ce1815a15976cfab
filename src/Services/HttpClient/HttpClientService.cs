using System.Collections.Generic;

namespace ViewerUI.Services.HttpClient
{
    #region Interface, Enums

    public enum HttpMethodType
    {
        Get = 0,
        Post = 1,
        Put = 2,
        Download = 3
    }

    /// <summary>
    /// Numbers are explicit, from 0 to 14. Add new APIs at 15 rather than renumbering.
    /// </summary>
    public enum APIType
    {
        SessionConfig = 0,
        SendFeedback = 1,
        SendLogs = 2,
        SendSessionNotes = 3,
        AgentLocation = 4,
        TechnicianDetails = 5,
        InviteTechnician = 6,
        UploadScreenshot = 7,
        FeatureRestriction = 8,
        InviteCustomer=9,
        SetupURS = 10,
        EncryptCredentials = 11,
        SaveCredentialsToCredentialManager = 12,
        GetCredentialsFromCredentialManager = 13,
        SessionProperties = 14
    }

    public enum ContentType
    {
        PlainText = 0,
        Json = 1,
        URLEncoded = 2,
        MultiPartFormData = 3,
        FileUpload = 4
    }

    public interface IHttpClientService
    {
        /// <summary>
        /// The call returns void, so the caller gets no response or status back from it.
        /// </summary>
        void MakeHttpRequestForNonFileContentType(APIType APIType, Dictionary<string, string> ContentDictionary, ContentType ContentType, HttpMethodType HttpMethodType);

        void MakeHttpRequestForFileContentType(APIType APIType, string FilePath, ContentType ContentType, HttpMethodType HttpMethodType);

        /// <summary>
        /// Both path arguments are optional, so a caller may give neither, one or both.
        /// </summary>
        void MakeHttpRequestForFileDownload(APIType APIType, string WriteDirectory = "", string FileNameWithExtension = "");
    }

    #endregion Interface, Enums
}
