/*
 * Fills the five power-up labels for icon captions, names and descriptions, taking each text from
 * FetchSettings together with a built-in string and a settings key. If no FetchSettings instance
 * exists it returns at once and leaves every label with its current text. All fifteen label fields
 * must be assigned, since none is null-checked.
 */
using UnityEngine;

public class GuiMenuPowerUpCloudNames : MonoBehaviour
{
    public UILabel comboBonusIconLabel;
    public UILabel comboStartIconLabel;
    public UILabel hintIconLabel;
    public UILabel timeFreezeIconLabel;
    public UILabel freeWordIconLabel;

    public UILabel comboBonusNameLabel;
    public UILabel comboStartNameLabel;
    public UILabel hintNameLabel;
    public UILabel timeFreezeNameLabel;
    public UILabel freeWordNameLabel;


    public UILabel comboBonusDescriptionLabel;
    public UILabel comboStartDescriptionLabel;
    public UILabel hintDescriptionLabel;
    public UILabel timeFreezeDescriptionLabel;
    public UILabel freeWordDescriptionLabel;

    public void SetPowerUpNames()
    {
        // Every label depends on this one instance, so a missing instance skips the whole update
        // instead of half-filling the labels.
        FetchSettings settings = FetchSettings.GetInstance;
        if (settings == null)
        {
            return;
        }

        // Icon captions use a newline in the built-in text to break over two lines, unlike the
        // single-line name labels below.
        comboBonusIconLabel.text = settings.GetSetting<string>(
            "COMBO\nBONUS",
            "comboBonusIconName"
        );

        comboStartIconLabel.text = settings.GetSetting<string>(
            "BASE\nCOMBO",
            "comboStartIconName"
        );

        hintIconLabel.text = settings.GetSetting<string>(
            "QUAD\nHINT",
            "hintIconName"
        );

        timeFreezeIconLabel.text = settings.GetSetting<string>(
            "TIME\nFREEZE",
            "timeFreezeIconName"
        );

        freeWordIconLabel.text = settings.GetSetting<string>(
            "FREE\nWORD",
            "freeWordIconName"
        );

        // Name labels use the same words as the icon captions but on one line.
        comboBonusNameLabel.text = settings.GetSetting<string>(
            "COMBO BONUS",
            "comboBonusName"
        );

        comboStartNameLabel.text = settings.GetSetting<string>(
            "BASE COMBO",
            "comboStartName"
        );

        hintNameLabel.text = settings.GetSetting<string>(
            "QUAD HINT",
            "hintName"
        );

        timeFreezeNameLabel.text = settings.GetSetting<string>(
            "TIME FREEZE",
            "timeFreezeName"
        );

        freeWordNameLabel.text = settings.GetSetting<string>(
            "FREE WORD",
            "freeWordName"
        );

        // Description texts also carry an explicit newline, so each one fills two lines in its
        // label.
        comboBonusDescriptionLabel.text = settings.GetSetting<string>(
            "GIVES YOU 20% MORE TIME BEFORE\nYOUR COMBO TIMER RUNS OUT!",
            "comboBonusDescription"
        );

        comboStartDescriptionLabel.text = settings.GetSetting<string>(
            "MAKES YOUR COMBO METER ALWAYS\nHAVE AT LEAST 2X BONUS!",
            "comboStartDescription"
        );

        hintDescriptionLabel.text = settings.GetSetting<string>(
            "REVEALS A SINGLE LETTER FROM FOUR\nWORDS YOU HAVEN'T FOUND YET!",
            "hintDescription"
        );

        timeFreezeDescriptionLabel.text = settings.GetSetting<string>(
            "FREEZE TIME FOR 5 SECONDS\nALSO FREEZES THE COMBO METER!",
            "timeFreezeDescription"
        );

        freeWordDescriptionLabel.text = settings.GetSetting<string>(
            "REVEAL ONE WORD YOU\nHAVEN'T FOUND YET!",
            "freeWordDescription"
        );
    }
}
