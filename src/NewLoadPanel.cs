/*
 * A loading overlay reached through a static instance set in Awake; On and Off forward to Show and
 * Hide, which set or clear the label text before the base panel changes visibility.
 */
using UnityEngine;

public class NewLoadPanel : NewPanelParent
{
		public static NewLoadPanel instance;
		public UILabel loadLabel;

        private void Awake()
		{
			instance = this;
			base.Awake();
		}

		public void Show(string msg)
		{
            this.loadLabel.text = msg;
			Show(false);
		}

		public void Show()
		{
            Debug.Log("Show Loadpanel");
            this.loadLabel.text = "Loading...";
			Show(false);
		}

		public void Hide()
		{
            Debug.Log("Hide Loadpanel");
            this.loadLabel.text = string.Empty;
            base.Hide();
		}

		/// <summary>
		/// Needs Awake to have run first, because instance stays null until then.
		/// </summary>
		public static void On(string msg = "Loading...")
		{
			instance.Show(msg);
		}

		public static void Off()
		{
			instance.Hide();
		}
}
