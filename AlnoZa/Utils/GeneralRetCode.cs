/*
 * Turns an engine return code into a short English message for the user through a fixed switch;
 * success and any code not listed give an empty string.
 */
namespace AlnoZa.Utils
{
    /// <summary>The engine's return codes.</summary>
    public static partial class GeneralRetCode
    {
        /// <summary>A short message for the user about an engine error code; "" for a code without one.</summary>
        public static string ToUserFriendlyErrorMessage(int code)
        {
            // Codes are matched exactly, and unlisted ones such as 1004 fall to default. So the
            // text alone cannot tell an unknown code from 0.
            switch (code)
            {
                // 0 counts as no error and has no message.
                case 0: return "";
                case 1: return "An unknown error occurred.";
                // As their texts show, 400 and 404 keep the meanings of the HTTP statuses with the
                // same numbers.
                case 400: return "The server refused the request.";
                case 404: return "The page or file was not found.";
                case 1000: return "The video information could not be read.";
                case 1001: return "You must be logged in to get this video.";
                case 1002: return "The video is unavailable.";
                case 1003: return "The video must be paid for.";
                case 1005: return "This address is not supported.";
                case 1006: return "The video is not available in your country.";
                case 1007: return "The video was removed by its owner.";
                case 1008: return "The video is private.";
                case 1009: return "The video is no longer available.";
                case 3000: return "The video is restricted by age.";
                case 3001: return "The site asks for a verification code.";
                case 4000: return "The protocol is not supported.";
                case 4001: return "RTMP streams are not supported.";
                case 4002: return "A browser plug-in is needed for this video.";
                case 4003: return "The video's signature was not found.";
                case 12002: return "The connection timed out.";
                case 12015: return "The login failed.";
                case 12030: return "The connection was aborted.";
                default: return "";
            }
        }
    }
}
