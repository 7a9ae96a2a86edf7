/*
 * Base component that shows the translated text for `Key`. It applies the text once at Start and
 * again each time Translator reloads. Subclasses decide how the text is displayed.
 */
using UnityEngine;
using LocalizationBrinerex;

public abstract class Localizer : MonoBehaviour {

    public string Key;

    private void Start() {
        RefreshLocalization();
        // Removing before adding keeps at most one subscription for this component.
        Translator.DataReloaded -= RefreshLocalization;
        Translator.DataReloaded += RefreshLocalization;
    }

    /// <summary>
    /// Unsubscribing stops the static event from calling a destroyed component.
    /// </summary>
    private void OnDestroy() {
        Translator.DataReloaded -= RefreshLocalization;
    }

    public void RefreshLocalization() {
        if (Key == null) {
            // nothing to do
            return;
        }

        string value;
        if (Translator.Instance.TryGetString(Key, out value)) {
            ApplyString(value);
        } else {
            // A key with no translation is shown as the literal text "NULL".
            ApplyString("NULL");
        }
    }

    protected abstract void ApplyString(string str);
}
