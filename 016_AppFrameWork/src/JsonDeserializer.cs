using Newtonsoft.Json;
using System;

namespace AppFrameWork
{
    /// <summary>
    /// Deserializes the JSON configuration into an <see cref="AppMetadata"/> object.
    /// Any parse failure is surfaced as an <see cref="AppConfigurationException"/>.
    /// </summary>
    public class JsonDeserializer
    {
        /// <summary>
        /// Deserializes the specified JSON string into an <see cref="AppMetadata"/> object.
        /// </summary>
        /// <param name="json">The JSON string to deserialize.</param>
        /// <returns>The deserialized <see cref="AppMetadata"/> object.</returns>
        /// <exception cref="AppConfigurationException">Thrown when the JSON string is null or cannot be deserialized.</exception>
        public AppMetadata DeserializeJson(string json)
        {
            try
            {
                // A null or empty string yields null here, and the following property access
                // throws; the generic catch turns that into AppConfigurationException.
                AppMetadata appMetaData = JsonConvert.DeserializeObject<AppMetadata>(json);

                // Validate application type
                if (appMetaData.ApplicationMode != AppType.C2Gen1 &&
                    appMetaData.ApplicationMode != AppType.C2Gen2 &&
                    appMetaData.ApplicationMode != AppType.VDPWR)
                {
                    // The mode name and "Reinstall" are joined with no separator, e.g.
                    // "...ApplicationMode X" directly followed by "Reinstall".
                    throw new AppConfigurationException(
                        "The application configuration declares an unsupported ApplicationMode " +
                        appMetaData.ApplicationMode.DeclaredName() + "Reinstall the application.");
                }

                return appMetaData;
            }
            catch (AppConfigurationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AppConfigurationException(
                    "The application configuration could not be read. Reinstall the application.", ex);
            }
        }
    }
}
