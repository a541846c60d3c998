/*
 * Pairs an audio language with an optional subtitle language and gives the pair value equality.
 * List.Contains and Season.GetLanguages rely on this to treat two pairs holding the same languages
 * as one.
 */
using System.Diagnostics.CodeAnalysis;

namespace SerienHelper.API.LanguageHandling;

public struct LanguagePair
{
    private Language audioLanguage;
    private Language subtitleLanguage;

    public LanguagePair(Language audioLanguage, Language subtitleLanguage = null)
    {
        this.audioLanguage = audioLanguage;
        this.subtitleLanguage = subtitleLanguage;
    }

    /// <summary>
    /// Setters change only this copy, so setting a property on a pair read from a
    /// List&lt;LanguagePair&gt; leaves the stored element unchanged.
    /// </summary>
    public Language AudioLanguage { readonly get => audioLanguage; set => audioLanguage = value; }
    public Language SubtitleLanguage { readonly get => subtitleLanguage; set => subtitleLanguage = value; }

    /// <summary>
    /// With a subtitle, it joins both ISO names with a hyphen; without one, it returns only the
    /// audio two-letter code.
    /// </summary>
    public override string ToString()
    {
        if (SubtitleLanguage != null)
        {
            return AudioLanguage.ISOName + "-" + SubtitleLanguage.ISOName;
        }
        return AudioLanguage.TwoLetterCode;
    }
    /// <summary>
    /// Null or any non-LanguagePair object is unequal; otherwise audio and subtitle are compared
    /// with ==.
    /// </summary>
    public override bool Equals([NotNullWhen(true)] object obj)
{
            if (!(obj != null && obj is LanguagePair))
            {
                return false;
            }
            LanguagePair compare = (LanguagePair)obj;
            if (AudioLanguage == compare.AudioLanguage && SubtitleLanguage == compare.SubtitleLanguage)
            {
                return true;
            }

            return false;
 
     }
     public override int GetHashCode()
     {
         return base.GetHashCode();
     }
}
