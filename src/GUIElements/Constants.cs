/*
 * Shared string constants: error identifiers, icon names and regular expressions for validating
 * text input.
 */
namespace GUIElements
{
    public static class Constants
    {

        public const string EXCEPTION_RETRY_EXCEEDED = "EXCEPTION_RETRY_EXCEEDED";
        public const string EXCEPTION_URL_IS_NULL = "EXCEPTION_URL_IS_NULL";
        public const string PAUSE_TOOLBAR_ICON = "p_toolbar_icon.png";
        /// <summary>
        /// Accepts one or more word characters, spaces, hyphens or dots; empty text fails.
        /// </summary>
        public const string TEXT_REGEX = @"^[\w_\ \-\.]+$";
        public const string COMMENT_REGEX = @"^[\w\s\-\+\*\.\?/=!;,]+$";
        public const string EMAIL_REGEX = @"^[a-zA-Z0-9_.-]+@{1}[a-zA-Z0-9_.-]{2,}\.[a-zA-Z]{2,4}$";
        public const string PHOTO_ICON = "image";
        public const string AUDIO_ICON = "musictitle";
        public const string VIDEO_ICON = "video";
        public const string FILE_ICON = "unknownfile";
        public const string DIRECTORY_ICON = "folder";
        public const string BACK_ICON = "back";
    }
}
