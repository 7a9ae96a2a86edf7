using UnityEngine;

public abstract class PowerUpMenuView : UIPanelHelper {													/** Abstract class containing pure virtual function(SetHandler) **/
    public abstract void SetHandler(PowerUpsMenuHandler handler);
}

public class PowerUpsMenuHandler : MonoBehaviour, IMenuHandler {
    public System.Action buttonAction;
    public System.Action backButtonAction;
    public PowerUpMenuView view;														  /** Contains an instance of PowerUpMenuView **/
    public bool showCurrencyGUI;														  /** Checks the status of Currency visibility **/
	
    public bool ShowBanners {
        get {
            return true;
        }
    }
    
    public bool CanUseBackButton {
        get {
            return true;
        }
    }

    public bool AddToMenuStack {
        get {
            return true;
        }
    }
    
    void Awake() {
        if (view != null) {
            view.SetHandler(this);
        }
        gameObject.SetActive(false);
    }

    public void Activate() {
        gameObject.active = true;
        view.Show();
    }
	
    public void Deactivate() {
        gameObject.active = false;
        view.Hide();
    }
    
    public void PlayPressed() {
        buttonAction();																    /** Executed when the Play button is pressed on the PowerUpsMenu page **/
    }
    
    public void BackPressed() {
        if (backButtonAction != null) {
            backButtonAction();												            /** backButtonAction() executed when back button is pressed on the PowerUpsMenu page **/
        }
    }
}
