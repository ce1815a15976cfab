using System;

using Newtonsoft.Json.Linq;


namespace CSharpUtils.JsonUtils
{
    /// <summary>
    /// Readers that never throw; missing keys, null input or failed conversion return the caller's
    /// default.
    /// </summary>
    public static class JsonUtils
    {
        /// <summary>
        /// This method will read the requested JSON Key-Value pair string value.
        /// </summary>
        /// <param name="ParsedData">Parsed JSON object</param>
        /// <param name="Key">Key to get value </param>
        /// <param name="DefaultValue">Default value is returned if anything goes wrong</param>
        /// <returns></returns>
        public static string ReadJsonStringValue(JObject ParsedData, string Key, string DefaultValue)
        {
            try
            {
                if(ParsedData.ContainsKey(Key))
                {
                    // A key holding JSON null returns null here rather than the default.
                    return ParsedData[Key].ToObject<string>();
                }
            }
            catch(Exception)
            {

            }
            
            return DefaultValue;
        }


        /// <summary>
        /// This method will read the requested JSON Key-Value pair integer value.
        /// </summary>
        /// <param name="ParsedData">Parsed JSON object</param>
        /// <param name="Key">Key to get value </param>
        /// <param name="DefaultValue">Default value is returned if anything goes wrong.</param>
        /// <returns></returns>
        public static int ReadJsonIntValue(JObject ParsedData, string Key, int DefaultValue)
        {
            try
            {
                if (ParsedData.ContainsKey(Key))
                {
                    // A value like "12" converts to 12; non-numeric or out-of-range values fall
                    // back to the default.
                    return ParsedData[Key].ToObject<int>();
                }
            }
            catch (Exception)
            {

            }

            return DefaultValue;
        }
    }
}
