/*
 * Shows a counter label, optionally replaying its scale tween from the start, and can hide itself
 * again. Display writes text or a number into the label before showing. SetupStarCountDisplay
 * chooses which child objects are active and writes the star count as a fraction of 6.
 */
using UnityEngine;

public class CounterObject : MonoBehaviour
{
    public UILabel countLabel;

    public TweenScale scaleTween;
    
    public GameObject completeObject;
    public GameObject incompleteObject;

    public void Show(bool playTween = false)
    {
        gameObject.SetActive(true);

        if (scaleTween && playTween)
        {
            scaleTween.Reset();
            scaleTween.Play(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Display(string contents, bool playTween = false)
    {
        countLabel.text = contents;
        
        Show(playTween);
    }

    public void Display(int contents, bool playTween = false)
    {
        countLabel.text = contents.ToString();

        Show(playTween);
    }

    public void SetupStarCountDisplay(int stars)
    {
        // Examples: 0 stars hides both children and leaves the label unchanged, 3 gives "3/6", and
        // 9 is capped at "6/6".
        if (stars < 1)
        {
            completeObject.SetActive(false);
            incompleteObject.SetActive(false);
        }
        else if (stars < 6)
        {
            completeObject.SetActive(false);
            incompleteObject.SetActive(true);

            countLabel.text = stars + "/6";
        }
        else
        {
            completeObject.SetActive(true);
            incompleteObject.SetActive(false);

            countLabel.text = "6/6";
        }
    }
}
