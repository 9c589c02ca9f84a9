using System;

namespace Da.Shared
{
    /// <summary>How strongly a text fragment is shown. Several names stand for the same weight.</summary>
    public enum TextFragmentEmphasis
    {
        Normal = 0,
        None = Normal,
        Subtle = 1,
        Faded = Subtle,
        Weak = Subtle,
        Strong = 2,
        Emphasized = Strong,
    }

    /// <summary>
    /// One run of text in a label, with its emphasis. isDetail marks the lower-case detail text
    /// that follows a label ("- actual starts improperly changed").
    /// </summary>
    [Serializable]
    public sealed record TextFragment(string text, bool isDetail, TextFragmentEmphasis emphasis);
}
