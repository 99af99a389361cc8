using ni.utils.str;

namespace dracula
{
    public static class DraculaStrings
    {
        /// <summary>
        /// Localization key of the digit-grouping separator.
        /// </summary>
        public static readonly Str str_digitGroupingSymbolKey = Str.create("%digit_grouping_symbol%");
    }
}
