/*
 * Defines the program's numeric error codes and translates codes reported by a download component
 * into them. The constants group by range: general results, HTTP statuses, video-info failures
 * from 1000, restriction codes from 3000, protocol codes from 4000 and network codes from 12000.
 * The static constructor sets the three mutable range bases that ComponentErrorToInternalError
 * reads, so reassigning them changes which codes pass through unchanged.
 */
using System.Windows.Forms;

using AlnoZa.SlibPinv;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public abstract class VssErrCodes
    {
        protected VssErrCodes()
        {
        }

        /// <summary>
        /// Runs before any static member is used, so the bases already hold 100, 1000 and 12000
        /// when the mapping is first called.
        /// </summary>
        static VssErrCodes()
        {
            HttpErrorCodeBase = 100;

            DvsErrorCodeBase = GetVideoInfoFailed;

            WinInetErrorCodeBase = 12000;
        }

        public const uint Success = 0;
        public const uint UnknownError = 1;
        public const uint ERROR_HTTP_BAD_REQUEST = 400;
        public const uint ERROR_HTTP_NOT_FOUND = 404;
        public static uint HttpErrorCodeBase;

        public const uint GetVideoInfoFailed = 1000;
        public const uint MustBeLoggedInToGetVideo = 1001;
        public const uint VideoIsUnavailable = 1002;
        public const uint VideoIsPaid = 1003;
        public const uint UnsupportedUrl = 1005;
        public const uint NotAvailableInYourCountry = 1006;
        public const uint VideoRemovedByUser = 1007;
        public const uint VideoIsPrivate = 1008;
        public const uint VideoNoLongerAvailable = 1009;
        public static uint DvsErrorCodeBase;

        public const uint AgeRestrictedContent = 3000;
        public const uint EnterVerificationCode = 3001;

        public const uint ProtocolNotSupported = 4000;
        public const uint RtmpNotSupported = 4001;
        public const uint AdobePluginMissed = 4002;
        public const uint SignatureNotFound = 4003;
        /// <summary>
        /// Unlike the others this is signed, and 825 lies in the 100 to 999 range that passes
        /// through the mapping unchanged.
        /// </summary>
        public const int  ProbablyMustBeLoggedInToGetRtmpVideo = 825;

        public const uint ERROR_INTERNET_TIMEOUT = 12002;
        public const uint ERROR_INTERNET_LOGIN_FAILURE = 12015;
        public const uint ERROR_INTERNET_CONNECTION_ABORTED = 12030;
        public static uint WinInetErrorCodeBase;

        /// <summary>
        /// Maps an engine error code to this program's code. Codes from 103000 to 105000, from
        /// HttpErrorCodeBase up to below DvsErrorCodeBase (100 to 999), and from 12000 up (but
        /// 100025) pass through unchanged; anything else not listed becomes UnknownError.
        /// </summary>
        public static uint ComponentErrorToInternalError( uint errorCode )
        {
            if ( errorCode >= 103000 && errorCode <= 105000 )
            {
                return errorCode; // old values
            }

            // With the default bases this covers 100 to 999, so 400 and 404 come back as
            // ERROR_HTTP_BAD_REQUEST and ERROR_HTTP_NOT_FOUND.
            if ( errorCode >= HttpErrorCodeBase && errorCode < DvsErrorCodeBase )
            {
                return errorCode; // already internal
            }

            // 100025 is held back here so it reaches the switch; 12002, 12015 and 12030 return as
            // the matching WinInet constants.
            if ( errorCode >= WinInetErrorCodeBase && errorCode != 100025 )
            {
                return errorCode;
            }

            // The switch runs only for codes below 100, from 1000 to 11999, and 100025.
            switch ( errorCode )
            {
                case 0: return Success;
                case 1: return UnknownError;
                // Most listed inputs map to the constant with the same value, e.g. 1003 returns
                // VideoIsPaid.
                case 1000: return GetVideoInfoFailed;
                case 1001: return MustBeLoggedInToGetVideo;
                case 1002: return VideoIsUnavailable;
                case 1003: return VideoIsPaid;
                case 1006: return NotAvailableInYourCountry;
                case 1007: return VideoRemovedByUser;
                case 1008: return VideoIsPrivate;
                case 1009: return VideoNoLongerAvailable;
                // 1004 and 1005 leave the switch without returning and end as UnknownError.
                case 1004:
                case 1005: break;
                case 3000: return EnterVerificationCode;
                case 3001: return AgeRestrictedContent;
                case 4000: return ProtocolNotSupported;
                case 4001: return RtmpNotSupported;
                // 100025 maps down to SignatureNotFound, which is 4003.
                case 100025: return SignatureNotFound;
                default: break;
            }

            // Every unlisted code lands here, e.g. 50, 2000 or 4002.
            return UnknownError;
        }
    }
}
