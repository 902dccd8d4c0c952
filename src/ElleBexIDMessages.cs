/*
 * Turns server result codes and identity-server states into localized alert text, each lookup
 * going through SecLocString.getString with a fixed resource key. The methods come in two pairs:
 * one method gives a short title and the other a longer message body, so a caller showing an alert
 * calls the title method and the content method for the same code or server. Nothing is stored
 * between calls, and each method is a single switch over an enum. A success code yields null from
 * both result-code methods, and a server state outside the listed cases yields an empty string, so
 * callers must be ready for either.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Controls;
using System.Windows;
using BrariTro.Model;
using BrariTro;
using BrariTro.Messages;

namespace BrariTro
{
    /// <summary>
    /// Holds only static methods and no fields, so nothing needs to be created or initialized
    /// before a lookup.
    /// </summary>
    public class ElleBexIDMessages
    {


        /// <summary>
        /// Picks an alert heading for a result code. Many codes share one heading, and
        /// messageContentForResultCode supplies the specific reason. Any value not named in a case,
        /// including a number with no enum member, falls to the generic "an_error_occurred" key.
        /// </summary>
        public static String messagesTitleForResultCode(ResultCodeMsg.ResultCode resultCode)
        {
            switch (resultCode) {
                case ResultCodeMsg.ResultCode.kResultOK:
                    return null;

                case ResultCodeMsg.ResultCode.kResultNoTicketPending:
                    return SecLocString.getString("no_sign_in_pending");

                // All six session failures collapse to one heading here. The content method still
                // tells them apart: kResultSessionExpired and kResultSessionDenied share
                // "sign_in_invalid" but get different bodies.
                case ResultCodeMsg.ResultCode.kResultSessionExpired:
                case ResultCodeMsg.ResultCode.kResultSessionSuspended:
                case ResultCodeMsg.ResultCode.kResultSessionCancelled:
                case ResultCodeMsg.ResultCode.kResultSessionNotValidForUser:
                case ResultCodeMsg.ResultCode.kResultSessionInvalid:
                case ResultCodeMsg.ResultCode.kResultSessionDenied:
                    return SecLocString.getString("sign_in_invalid");

                // These four codes share the out-of-date heading key. In the content method each
                // of them has its own body; for example, kResultOtherError maps there to an
                // internal-server-error message.
                case ResultCodeMsg.ResultCode.kResultOtherError:
                case ResultCodeMsg.ResultCode.kResultUnsupportedMessageType:
                case ResultCodeMsg.ResultCode.kResultUnexpectedMessage:
		        case ResultCodeMsg.ResultCode.kResultElleBexerAppVersionTooOld:
                    return SecLocString.getString("ellebexer_app_is_out_of_date");

                // An anonymous identity and a failed challenge-response both show the
                // access-denied heading, and only the body says which one happened.
                case ResultCodeMsg.ResultCode.kResultAnonymousIdentity:
                case ResultCodeMsg.ResultCode.kResultCRAuthenticationFailed:
                    return SecLocString.getString("access_denied");

                case ResultCodeMsg.ResultCode.kResultInvalidKeyID:
                    return SecLocString.getString("invalid_key_pair");

                case ResultCodeMsg.ResultCode.kResultIDLocked:
                    return SecLocString.getString("ellebexid_locked");

                case ResultCodeMsg.ResultCode.kResultIDIrrecoverablyLocked:
                    return SecLocString.getString("ellebexid_unavailable");

                // The two failure-limit codes reuse the same "ellebexid_locked" heading as
                // kResultIDLocked. kResultKeyChangeFailuresExceeded in the next case gets the
                // separate suspended heading.
                case ResultCodeMsg.ResultCode.kResultContinuousFailuresExceeded:
                case ResultCodeMsg.ResultCode.kResultOverallFailuresExceeded:
                    return SecLocString.getString("ellebexid_locked");

                case ResultCodeMsg.ResultCode.kResultKeyChangeFailuresExceeded:
                    return SecLocString.getString("ellebexid_suspended");

                case ResultCodeMsg.ResultCode.kResultDuplicateUserID:
                    return SecLocString.getString("user_short_name_not_available");

                case ResultCodeMsg.ResultCode.kResultUserIDNotFound:
                    return SecLocString.getString("unknown_ellebexid");

                case ResultCodeMsg.ResultCode.kResultSessionIDNotFound:
                    return SecLocString.getString("unknown_access_pass");

                case ResultCodeMsg.ResultCode.kResultServerInMaintenanceMode:
                    return SecLocString.getString("server_is_down_for_maintenance");

                case ResultCodeMsg.ResultCode.kResultRequestDenied:
                    return SecLocString.getString("request_denied");

                // The restoration-code cases use long keys from the registration and account-info
                // views rather than the short general keys above.
                case ResultCodeMsg.ResultCode.kResultNoRestorationCodeSet:
                    return SecLocString.getString("ellebexid_accountinfo_restorationcode_alert_title_restorationcoderetrievalfailed");

                case ResultCodeMsg.ResultCode.kResultRestorationCodeWrong:
                    return SecLocString.getString("ellebexid_registerid_restorationcodeview_alert_title_invalidrestorationcode");

                // A missing e-mail address and an expired restoration code share the
                // validation-failed heading, though the content method gives each its own body.
                case ResultCodeMsg.ResultCode.kResultEMailAddressMissing:
                case ResultCodeMsg.ResultCode.kResultRestorationCodeTooOld:
                    return SecLocString.getString("ellebexid_registerid_restorationcodeview_alert_title_restorationcodevalidationfailed");

                // These named cases are grouped with default, so they and any unlisted value all
                // yield "an_error_occurred". kResultLdapPasswordWrong is among them, even though
                // the content method has a dedicated body for it.
                case ResultCodeMsg.ResultCode.kResultInvalidDeviceID:
                case ResultCodeMsg.ResultCode.kResultIAPReceiptValidationFailed:
                case ResultCodeMsg.ResultCode.kResultSessionMissingData:
                case ResultCodeMsg.ResultCode.kResultReady:
                case ResultCodeMsg.ResultCode.kResultNoPushService:
                case ResultCodeMsg.ResultCode.kResultLdapPasswordWrong:
                case ResultCodeMsg.ResultCode.kResultLdapConnectionProblem:
                case ResultCodeMsg.ResultCode.kResultLdapWrongUsername:
                case ResultCodeMsg.ResultCode.kResultLdapPasswordNotAllowed:
                case ResultCodeMsg.ResultCode.kResultTolerationTimeActive:
                case ResultCodeMsg.ResultCode.kResultHTTP403:
                case ResultCodeMsg.ResultCode.kResultHTTP404:
                case ResultCodeMsg.ResultCode.kResultHTTP502:
                default:
                    return SecLocString.getString("an_error_occurred");
            }

        }

        /// <summary>
        /// Gives the alert body for a result code, usually one sentence naming the cause. Like the
        /// title method it returns null for kResultOK. Unlike the title method, its fallback embeds
        /// the code itself, so codes without a dedicated text can still be identified.
        /// </summary>
        public static String messageContentForResultCode(ResultCodeMsg.ResultCode resultCode)
        {
		    switch (resultCode){
                case ResultCodeMsg.ResultCode.kResultOK:
                    return null;
                case ResultCodeMsg.ResultCode.kResultNoTicketPending:
                    /* No ticket pending */
                    return SecLocString.getString("there_is_no_access_pass_for_this_ellebexid");

                case ResultCodeMsg.ResultCode.kResultSessionExpired:
                    /* Session string expired */
                    return SecLocString.getString("this_access_pass_has_expired");

                case ResultCodeMsg.ResultCode.kResultSessionSuspended:
                    /* Session string suspended */
                    return SecLocString.getString("this_access_pass_was_suspended_by_the_server");

                case ResultCodeMsg.ResultCode.kResultSessionCancelled:
                    /* Session string cancelled */
                    return SecLocString.getString("this_access_pass_was_cancelled_by_the_requesting_service_");

                case ResultCodeMsg.ResultCode.kResultSessionNotValidForUser:
                    /* Session not valid for user */
                    return SecLocString.getString("this_access_pass_does_not_belong_to_this_ellebexid_");

                case ResultCodeMsg.ResultCode.kResultSessionDenied:
                    /* Session Denied */
                    return SecLocString.getString("this_access_pass_has_been_rejected_");

                case ResultCodeMsg.ResultCode.kResultSessionInvalid:
                    /* Invalid Session string */
                    return SecLocString.getString("this_access_pass_is_invalid_");

                case ResultCodeMsg.ResultCode.kResultInvalidKeyID:
                    /* Invalid key pair */
                    return SecLocString.getString("the_ellebexid_does_no_longer_belong_to_this_device_");

                case ResultCodeMsg.ResultCode.kResultIDLocked:
                    /* ID locked */
                    return SecLocString.getString("the_ellebexid_has_been_locked_by_the_ellebexid_server_");

                case ResultCodeMsg.ResultCode.kResultIDIrrecoverablyLocked:
                    /* ID permanently locked */
                    return SecLocString.getString("the_ellebexid_has_been_irrevocably_locked_");

                case ResultCodeMsg.ResultCode.kResultDuplicateUserID:
                    /* Duplicate user id */
                    return SecLocString.getString("a_ellebexid_with_the_user_short_name_already_exists_");

                case ResultCodeMsg.ResultCode.kResultUserIDNotFound:
                    /* Unknown user id */
                    return SecLocString.getString("a_ellebexid_with_the_user_short_name_doesn_t_exist_on_the_server_");

                case ResultCodeMsg.ResultCode.kResultSessionIDNotFound:
                    /* unknown session id */
                    return SecLocString.getString("this_access_pass_is_unknown_to_the_server_");

                case ResultCodeMsg.ResultCode.kResultUnsupportedMessageType:
                    /* bad message type: not supported by this server */
                    return SecLocString.getString("the_ellebexid_server_does_not_support_this_request_");

                case ResultCodeMsg.ResultCode.kResultUnexpectedMessage:
                    /* unexpected message */
                    return SecLocString.getString("the_ellebexid_server_did_not_understand_this_request_");

		        case ResultCodeMsg.ResultCode.kResultElleBexerAppVersionTooOld:
			        /* Mobile App version too old */
			        return SecLocString.getString("the_ellebexid_server_does_not_support_this_version");

                case ResultCodeMsg.ResultCode.kResultAnonymousIdentity:
                    /* anonymous identity */
                    return SecLocString.getString("the_server_was_unable_to_verify_this_device");

                case ResultCodeMsg.ResultCode.kResultCRAuthenticationFailed:
                    /* challenge-response authentication failed */
                    return SecLocString.getString("the_decrypted_secure_key_did_not_match_");

                case ResultCodeMsg.ResultCode.kResultContinuousFailuresExceeded:
                    /* continuous authentication failure limit exceeded */
                    return SecLocString.getString("the_server_has_locked_this_id_because_the_maximum_number_of_continuous_authentication_failures_has_been_exceeded_");

                case ResultCodeMsg.ResultCode.kResultOverallFailuresExceeded:
                    /* overall authentication failure limit exceeded */
                    return SecLocString.getString("the_server_has_locked_this_id_because_the_maximum_number_of_overall_authentication_failures_has_been_exceeded_");

                case ResultCodeMsg.ResultCode.kResultKeyChangeFailuresExceeded:
                    /* key exchange failure limit exceeded */
                    return SecLocString.getString("the_server_has_suspended_this_id_due_to_the_excessive_number_of_failed_key_exchange_attempts_");


                case ResultCodeMsg.ResultCode.kResultOtherError:
                    /* catch-all error, e.g. SQL error */
                    return SecLocString.getString("an_internal_error_occurred_on_the_ellebexid_server_");

                // This is the only LDAP code with its own body. The other LDAP codes fall to the
                // formatted fallback at the end of the switch.
                case ResultCodeMsg.ResultCode.kResultLdapPasswordWrong:
                    /* ldap authentication failed */
                    return SecLocString.getString("wrong_ldap_password");

                case ResultCodeMsg.ResultCode.kResultServerInMaintenanceMode:
                    /* server is in maintenance mode, not accepting requests from mobile apps */
                    return SecLocString.getString("the_server_is_down_for_maintenance_and_cannot_accept_requests_from_your_device_please_try_again_later_");

                case ResultCodeMsg.ResultCode.kResultRequestDenied:
                    /* request denied, e.g. because the user does not belong to the domain specified in the request */
                    return SecLocString.getString("the_server_cannot_process_your_request_at_the_moment_");

                case ResultCodeMsg.ResultCode.kResultNoRestorationCodeSet:
                    /* For this backend, no restoration code has been created for this ID. Contact the server administrator. */
                    return SecLocString.getString("ellebexid_registerid_restorationcodeview_alert_message_norestorationcodeset");

                case ResultCodeMsg.ResultCode.kResultRestorationCodeTooOld:
                    /* The restoration code is too old and has expired. A new restoration code has been sent per e-mail. */
                    return SecLocString.getString("ellebexid_registerid_restorationcodeview_alert_message_ephemeralrestorationcodeexpired");

                case ResultCodeMsg.ResultCode.kResultRestorationCodeWrong:
                    /* The restoration code is wrong */
                    return SecLocString.getString("ellebexid_registerid_restorationcodeview_alert_message_restorationcodewrong");

                case ResultCodeMsg.ResultCode.kResultEMailAddressMissing:
                    /* no e-mail address is known (needed for restoration code functionality) */
                    return SecLocString.getString("ellebexid_registerid_restorationcodeview_alert_message_noemailaddressknown");

                // These named cases and default share the formatted fallback. To give one of them
                // a dedicated message, move its case label out of this group and above it.
                case ResultCodeMsg.ResultCode.kResultInvalidDeviceID:
                case ResultCodeMsg.ResultCode.kResultIAPReceiptValidationFailed:
                case ResultCodeMsg.ResultCode.kResultSessionMissingData:
                case ResultCodeMsg.ResultCode.kResultReady:
                case ResultCodeMsg.ResultCode.kResultNoPushService:
                case ResultCodeMsg.ResultCode.kResultLdapConnectionProblem:
                case ResultCodeMsg.ResultCode.kResultLdapWrongUsername:
                case ResultCodeMsg.ResultCode.kResultLdapPasswordNotAllowed:
                case ResultCodeMsg.ResultCode.kResultTolerationTimeActive:
                case ResultCodeMsg.ResultCode.kResultHTTP403:
                case ResultCodeMsg.ResultCode.kResultHTTP404:
                case ResultCodeMsg.ResultCode.kResultHTTP502:
                default:
                    // The localized template goes to string.Format with the enum's ToString() as
                    // argument {0}. For kResultHTTP404 that inserts the member name
                    // "kResultHTTP404"; for a numeric value with no member, ToString() yields the
                    // number instead. A template without {0} drops the code from the text, and a
                    // malformed placeholder makes string.Format throw FormatException.
                    return string.Format(SecLocString.getString("the_server_sent_an_error_code_of_"), resultCode.ToString());
            }
        }


        /// <summary>
        /// Gives an alert heading for the server's connection state, read through
        /// server.getState(), so server must not be null. Several states share one heading. A state
        /// with no case returns an empty string without logging, unlike
        /// messagesContentForStateOfServer.
        /// </summary>
        public static String messagesTitleForStateOfServer(IdentityServer server)
        {
                switch (server.getState()) {
                    case IdentityServer.IdentityServerState.ServerStateUnknown:
                    case IdentityServer.IdentityServerState.ServerStateAvailable:
                    case IdentityServer.IdentityServerState.ServerStateUnavailable:
                        return SecLocString.getString("server_unavailable");

                    case IdentityServer.IdentityServerState.ServerStateNetworkUnavailable:
                        return SecLocString.getString("no_network");

                    case IdentityServer.IdentityServerState.ServerStateInvalidCert:
                        return SecLocString.getString("server_certificate_rejected");

                    // The newer-app and maintenance headings reuse the full-sentence keys that the
                    // content method also returns. For these two states the title and the body
                    // therefore show the same text.
                    case IdentityServer.IdentityServerState.ServerRequiresNewerApp:
                        return SecLocString.getString("the_ellebexid_server_does_not_support_this_version");

                    case IdentityServer.IdentityServerState.ServerIsInMaintenance:
                        return SecLocString.getString("the_server_is_down_for_maintenance_and_cannot_accept_requests_from_your_device_please_try_again_later_");
                }

                // Reached only for a state that has no case above.
                return "";
        }


        /// <summary>
        /// Gives the alert body for the server's state. Some bodies include the server's address,
        /// so the user sees which host is meant. getState() is read once for the switch and again
        /// for the log line below.
        /// </summary>
        public static String messagesContentForStateOfServer(IdentityServer server)
        {
            // Read up front, although only the available and unavailable cases use it.
            String serverAddress = server.getAddress();

            switch (server.getState())
            {
                case IdentityServer.IdentityServerState.ServerStateUnknown:
                    /* This should never happen */
                    return SecLocString.getString("the_state_of_the_server_is_still_unknown_");

                case IdentityServer.IdentityServerState.ServerStateAvailable:
                    // The localized suffix is appended directly to the address. Any spacing or
                    // punctuation between the two must therefore be part of the suffix text.
                    return serverAddress + SecLocString.getString("_is_available_");

                case IdentityServer.IdentityServerState.ServerStateUnavailable:
                    // Here the address goes into the template's {0} placeholder instead, so a
                    // translation can place it anywhere in the sentence.
                    return string.Format(SecLocString.getString("could_not_connect_to_"), serverAddress);

                case IdentityServer.IdentityServerState.ServerStateNetworkUnavailable:
                    return SecLocString.getString("could_not_connect_to_server_because_there_is_no_network_connection_available_");

                case IdentityServer.IdentityServerState.ServerStateInvalidCert:
                    return SecLocString.getString("the_certificate_received_from_server_is_untrustworthy_");

                case IdentityServer.IdentityServerState.ServerRequiresNewerApp:
                    return SecLocString.getString("the_ellebexid_server_does_not_support_this_version");

                case IdentityServer.IdentityServerState.ServerIsInMaintenance:
                    return SecLocString.getString("the_server_is_down_for_maintenance_and_cannot_accept_requests_from_your_device_please_try_again_later_");
            }
            // Reached only for a state that matches no case above. getState() is called a second
            // time here, so the logged value is whatever the server reports at that moment.
            Log.write("ElleBexIDMessage : Unknown identity server state: " + server.getState().ToString());
            // Returns an empty string rather than null, so callers can display it without a null
            // check, though the alert then has no body.
            return "";
        }
    }
}
