/*
 * Defines byte-sized flags that mark a translation as normal or auto-translated.
 */
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Flags
    /// </summary>
    public enum TranslationFlag : byte
    {
        Normal = 0x01,
        AutoTranslated = 0x02
    }
}
