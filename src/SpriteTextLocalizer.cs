/*
 * Localizer subclass whose ApplyString does nothing with the string. ExecuteInEditMode makes its
 * Start also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteTextLocalizer : Localizer {
    protected override void ApplyString(string str) {
    }
}
