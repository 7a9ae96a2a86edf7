/*
 * Greys out a menu button and turns off its NGUI feedback scripts while GameConstants reports its
 * target as locked, and restores both once it is unlocked. RefreshView runs on every enable and
 * can be called again after the lock state changes. Every component reference is optional and is
 * skipped when null.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
	public ButtonTarget target;
	public UIButtonOffset offset;
	public UIButtonSound sound;
	public UIButtonScale scale;
	public UIButtonColor color;
	public UISprite sprite;
	public UISprite icon;
	public UILabel label;
	public UITexture tex;
	public bool isBlue;

    void OnEnable(){
        RefreshView();
    }

    public void RefreshView(){

        // When locked, offset, sound, scale and color scripts are disabled so pressing gives no
        // feedback, and every visual is tinted grey.
        if (GameConstants.MenuButtonLocked(target)){
            if(offset != null){
                offset.enabled = false;
            }

            if(sound != null){
                sound.enabled = false;
            }

            if(scale != null){
                scale.enabled = false;
            }

            if(color != null){
                color.enabled = false;
            }

            if(sprite != null){
                sprite.color = Color.grey;
            }
            if(icon != null){
                icon.color = Color.grey;
            }

            if(tex != null){
                tex.color = Color.grey;
            }

            if(label != null){
                label.color = Color.grey;
            }
        } else {

            if (offset != null) {
                offset.enabled = true;
            }

            if (sound != null) {
                sound.enabled = true;
            }

            if (scale != null) {
                scale.enabled = true;
            }

            if (color != null) {
                color.enabled = true;
            }

            // Setting defaultColor makes UIButtonColor return to this tint after hover or press,
            // instead of to a previous color.
            if (color != null) {
				color.defaultColor = isBlue ? new Color(0, 0.745f, 1) : Color.white;
            }

            if (sprite != null) {
                // isBlue applies the blue tint (0, 0.745, 1) to the button color and main sprite
                // only. The icon, texture and label always go back to white.
                sprite.color = isBlue ? new Color(0, 0.745f, 1) : Color.white;
            }

            if (icon != null) {
                icon.color = Color.white;
            }

            if (tex != null) {
                tex.color = Color.white;
            }

            if (label != null) {
                label.color = Color.white;
            }
        }
    }

}
