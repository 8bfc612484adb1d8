/*
 * Shows or hides a highlight Image and remembers the last requested state.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighlightController : MonoBehaviour
{
    [SerializeField] private Image mHighlight;
    private bool mIsHighlight;


    public void SetHighlight(bool visible)
    {
        mIsHighlight = visible;
        // SetActive is called only when the state actually changes.
        if (mHighlight.gameObject.activeSelf != visible) mHighlight.gameObject.SetActive(visible);
    }
    
    public bool IsVisibleHighlight()
    {
        return mIsHighlight;
    }
}
