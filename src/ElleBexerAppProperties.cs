using System;


/**
 * Class that contains constants and methods to access the app.properties configuration.
 * If no app.properties configuration is loaded, the methods will return
 * default constants.
 */
namespace BrariTro
{
    /// <summary>
    /// Holds the configuration key names and the defaults used when a key is absent. Every getter
    /// is static and reads through AppProperties on each call, so nothing is cached here. The
    /// default server address and support address getters pass no default.
    /// </summary>
    public class ElleBexerAppProperties
    {
        /*
        * label for "defaultPKIServerAddress" as used in the 'appDefaults.json' file
        */
        public const string kKeyDefaultPKIServerAddress = "ellebexid_default_server_address";
        /*
         * label for "defaultPKIServerPort" as used in the 'appDefaults.json' file
         */
        public const string kKeyDefaultPKIServerPort = "ellebexid_default_server_port";
        /*
         * label for "fallbackPKIServerAddress" as used in the 'appDefaults.json' file
         */
        public const string kKeyFallbackPKIServerAddress= "ellebexid_fallback_server_address";
        /*
         * label for "fallbackPKIServerPort" as used in the 'appDefaults.json' file
         */
        public const string kKeyFallbackPKIServerPort = "ellebexid_fallback_server_port";
        /*
         * label for "accountPasswordMinimumCharacters" as used in the 'appDefaults.json' file
         */
        public const string kKeyAccountPasswordMinimumCharacters = "ellebexid_password_minimum_length_chars";
        /*
         * label for "accountPasswordMaximumCharacters" as used in the 'appDefaults.json' file
         */
        public const string kKeyAccountPasswordMaximumCharacters = "ellebexid_password_maximum_length_chars";
        /*
         * label for "restorationCodeCharactersLength" as used in the 'appDefaults.json' file
         */
        public const string kKeyRestorationCodeCharactersLength = "ellebexid_restorationcode_length_chars";
        /*
         * label for "ticketIdLength" as used in the 'appDefaults.json' file
         */
        public const string kKeyTicketIDLength = "ellebexid_ticketid_length_chars";
        /*
        * label for "ticketApprovalTimeout" as used in the 'appDefaults.json' file
        */
        public const string kKeyTicketApprovalTimeout = "ellebexid_ticketapproval_timeout_seconds";
        /*
        * label for "mobileAuthRSAKeylength" as used in the 'appDefaults.json' file
        */
        public const string kKeyMobileAuthRSAKeyLength = "ellebexid_rsakey_length_bits";
        /*
         * label for "maxNumberElleBexerIDs" as used in the 'appDefaults.json' file
         */
        public const string kKeyMaxNumberElleBexIDs = "ellebexid_maxids";
        /*
         * label for "warningTicketCount" as used in the 'appDefaults.json' file
         */
        public const string kKeyWarningTicketCount = "ellebexid_warning_ticket_count";
        /*
         * label for "idServerLogoImageNameMap" as used in the 'appDefaults.json' file
         */
        public const string kKeyIDServerLogoImageNameMap = "ellebexid_server_logo_imagenames_map";
        /*
         * label for "unknownIDServerLogoImageName" as used in the 'appDefaults.json' file
         */
        public const string kKeyUnknownIDServerLogoImageName = "ellebexid_server_logo_unknownserver_imagename";
        /*
         * label for "serviceDescriptionMap" as used in the 'appDefaults.json' file
         */
        public const string kKeyServiceDescriptionMap = "ellebexid_service_description_map";
        /*
         * label for "authStateDescriptionMap" as used in the 'appDefaults.json' file
         */
        public const string kKeyAuthStateDescriptionMap = "ellebexid_authstate_description_map";
        /*
         * label for "mobileDeviceTypeDescriptionMap" as used in the 'appDefaults.json' file
         */
        public const string kKeyMobileDeviceTypeDescriptionMap = "ellebexid_mobiledevicetype_description_map";
        /*
         * label for "serviceLogoImageNameMap" as used in the 'appDefaults.json' file
         */
        public const string kKeyServiceLogoImageNameMap = "ellebexid_service_logo_imagenames_map";
        /*
         * label for "supportEmailAddress" as used in the 'appDefaults.json' file
         */
        public const string kKeySupportEmailAddress = "ellebexid_feedback_address";

        /// <summary>
        /// Read only by isBB, which passes false as the fallback.
        /// </summary>
        public const string kKeyisBB = "ellebexid_is_bb";

        // settings constants
        public const int kDefaultPortNumber = 443;
        public const double kDefaultSheetDismissDelay = 5.0;
        /// <summary>
        /// Password length bounds in characters, per the key suffix _length_chars; each getter
        /// reads its own key independently.
        /// </summary>
        public const int kDefaultPasswordMinimumCharacters = 6;
        public const int kDefaultPasswordMaximumCharacters = 12;
        public const int kDefaultRestorationCodeCharactersLength = 8;
        public const int kDefaultTicketIDLength = 5;
        /// <summary>
        /// Seconds, per the key suffix _timeout_seconds; declared as a double to match
        /// ticketApprovalTimeout, which returns a double.
        /// </summary>
        public const double kDefaultTicketApprovalTimeout = 30.0;
        /// <summary>
        /// Bits, per the key suffix _length_bits.
        /// </summary>
        public const int kDefaultRSAKeyLength = 2048;
        public const int kDefaultMaxNumberElleBexIDs = 20;
        public const int kDefaultWarningTicketCount = 20;
        /// <summary>
        /// Image name returned by unknownServerLogoImage when no value is configured.
        /// </summary>
        public const string kDefaultUnknownServerLogoImageName = "unknown.server.logo@2x.png";

        /*
         * Returns true if the Black Berry Feature has been activated.
         */
        public static bool isBB()
        {
            // The Black Berry feature stays off unless the key is set.
            return AppProperties.boolValueForKey(kKeyisBB, false);
        }

        /*
         * Convenience method for accessing the "defaultPKIServerAddress" app.properties property.
         */
        public static String defaultPKIServerAddress()
        {
            // Unlike the integer getters, no fallback is passed, and the stored object is cast
            // straight to String.
            return (String)AppProperties.objectForKey(kKeyDefaultPKIServerAddress);
        }

        /*
         * Convenience method for accessing the "defaultPKIServerPort" app.properties property.
         */
        public static int defaultPKIServerPort()
        {
            // Falls back to port 443 when no port is configured.
            return AppProperties.intValueForKey(kKeyDefaultPKIServerPort, kDefaultPortNumber);
        }



        /*
         * Convenience method for accessing the "accountPasswordMinimumCharacters" app.properties property.
         */
        public static int accountPasswordMinimumCharacters()
        {
            return AppProperties.intValueForKey(kKeyAccountPasswordMinimumCharacters, kDefaultPasswordMinimumCharacters);
        }

        /*
         * Convenience method for accessing the "accountPasswordMaximumCharacters" app.properties property.
         */
        public static int accountPasswordMaximumCharacters()
        {
            return AppProperties.intValueForKey(kKeyAccountPasswordMaximumCharacters, kDefaultPasswordMaximumCharacters);
        }

        /*
         * Convenience method for accessing the "restorationCodeCharactersLength" app.properties property.
         */
        public static int restorationCodeCharactersLength()
        {
            return AppProperties.intValueForKey(kKeyRestorationCodeCharactersLength, kDefaultRestorationCodeCharactersLength);
        }

        /*
         * Convenience method for accessing the "ticketIdLength" app.properties property.
         */
        public static int ticketIDLength()
        {
            return AppProperties.intValueForKey(kKeyTicketIDLength, kDefaultTicketIDLength);
        }

        /*
        * Convenience method for accessing the "ticketApprovalTimeout" app.properties property.
        */
        public static double ticketApprovalTimeout()
        {
            // Unlike the integer getters, this unboxes the stored object directly, so the value
            // must be held as a double; 30.0 seconds is passed as the fallback.
            return (double)AppProperties.objectForKey(kKeyTicketApprovalTimeout, kDefaultTicketApprovalTimeout);
        }

        /*
        * Convenience method for accessing the "rsaKeyLength" app.properties property.
        */
        public static int mobileAuthRSAKeyLength()
        {
            return AppProperties.intValueForKey(kKeyMobileAuthRSAKeyLength, kDefaultRSAKeyLength);
        }

        /*
         * Convenience method for accessing the "maxNumberElleBexIDs" app.properties property.
         */
        public static int maxNumberElleBexerIDs()
        {
            return AppProperties.intValueForKey(kKeyMaxNumberElleBexIDs, kDefaultMaxNumberElleBexIDs);
        }

        /*
         * Convenience method for accessing the "warningTicketCount" app.properties property.
         */
        public static int warningTicketCount()
        {
            return AppProperties.intValueForKey(kKeyWarningTicketCount, kDefaultWarningTicketCount);
        }

        /*
         * Convenience method for accessing the "unknownIDServerLogoImageName" app.properties property.
         */
        public static String unknownServerLogoImage()
        {
            // Cast to String, so a configured value must be held as a string; otherwise the
            // default file name is passed as the fallback.
            return (String)AppProperties.objectForKey(kKeyUnknownIDServerLogoImageName, kDefaultUnknownServerLogoImageName);
        }

        /*
         * Convenience method for accessing the "serviceDescriptionMap" app.properties property.
         */
        public static String serviceDescriptionForServiceId(int serviceID)
        {
            // Per-id keys are built by appending an underscore and the id, e.g. serviceID 3 reads
            // "ellebexid_service_description_map_3". A null result yields fixed English text, not
            // a localized string.
            String serviceDescription = (String)AppProperties.objectForKey(kKeyServiceDescriptionMap + "_" + serviceID);
            if (serviceDescription == null)
            {
                serviceDescription = "unknown service";
            }
            return serviceDescription;
        }

        /*
         * Convenience method for accessing the "authStateDescriptionMap" app.properties property.
         */
        public static String authStateDescriptionForStateId(int stateID)
        {
            // Same per-id scheme as services, e.g. stateID 2 reads
            // "ellebexid_authstate_description_map_2"; a null result gives fixed English text.
            String stateDescription = (String)AppProperties.objectForKey(kKeyAuthStateDescriptionMap + "_" + stateID);
            if (stateDescription == null)
            {
                stateDescription = "unknown authentication state";
            }
            return stateDescription;
        }

        /*
        * Convenience method for accessing the "mobileDeviceTypeDescriptionMap" app.properties property.
        */
        public static String mobileDeviceTypeDescriptionForDeviceTypeId(int deviceTypeId)
        {
            // Same per-id scheme, e.g. device type 1 reads
            // "ellebexid_mobiledevicetype_description_map_1"; a null result returns "unknown
            // device".
            String stateDescription = (String)AppProperties.objectForKey(kKeyMobileDeviceTypeDescriptionMap + "_" + deviceTypeId);
            if (stateDescription == null)
            {
                stateDescription = "unknown device";
            }
            return stateDescription;
        }

        /*
         * Convenience method for accessing the "supportEmailAddress" app.properties property.
         */
        public static String supportEmailAddress()
        {
            // No fallback is passed here either, and the stored object is cast straight to String.
            return (String)AppProperties.objectForKey(kKeySupportEmailAddress);
        }
    }
}
