/*
 * Shows a list of textures in turn by alternating two sprites. When one object's onFadeOutOnFinish
 * fires, its handler loads the next texture into the other sprite, puts it one depth above, resets
 * its alpha to 0 and calls FadeOut on it. For three textures: start shows 0, next shows 1, start
 * shows 2, and then start's handler finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Animation : MonoBehaviour
{
    [SerializeField]
    private List<Texture> pictures;

    [SerializeField]
    private InteractableObject startPicture;

    [SerializeField]
    private InteractableObject nextPicture;

    public Button.ButtonClickedEvent actionsOnFinish;

    private int startDepth;
    private int currentPictureIndex;

    [ContextMenu("Play")]
    public void Play()
    {
        startPicture.onFadeOutOnFinish.AddListener(OnFadeOutFinishStartPictureHandler);
        nextPicture.onFadeOutOnFinish.AddListener(OnFadeOutFinishNextPictureHandler);
        // The index is reset so Play can restart the sequence from the first texture.
        currentPictureIndex = 0;
        startPicture.GetComponent<UIBasicSprite>().mainTexture = pictures[currentPictureIndex];
        startPicture.GetComponent<UIBasicSprite>().alpha = 0f;
        nextPicture.GetComponent<UIBasicSprite>().alpha = 0f;
        startPicture.FadeOut();
    }

    public void OnFadeOutFinishStartPictureHandler()
    {
        if (currentPictureIndex < pictures.Count - 1)
        {
            nextPicture.GetComponent<UIBasicSprite>().alpha = 0f;
            currentPictureIndex++;
            nextPicture.GetComponent<UIBasicSprite>().mainTexture = pictures[currentPictureIndex];
            // Placing the incoming sprite one depth above keeps it drawn over the previous
            // picture.
            nextPicture.GetComponent<UIBasicSprite>().depth = startPicture.GetComponent<UIBasicSprite>().depth + 1;
            nextPicture.FadeOut();
        }
        else
        {
            // At the last texture, both handlers are detached and the sprite holding the earlier
            // picture is disabled; then actionsOnFinish runs.
            startPicture.onFadeOutOnFinish.RemoveListener(OnFadeOutFinishStartPictureHandler);
            nextPicture.onFadeOutOnFinish.RemoveListener(OnFadeOutFinishNextPictureHandler);
            nextPicture.GetComponent<UIBasicSprite>().enabled = false;

            actionsOnFinish.Invoke();
        }
    }

    public void OnFadeOutFinishNextPictureHandler()
    {
        if (currentPictureIndex < pictures.Count - 1)
        {
            startPicture.GetComponent<UIBasicSprite>().alpha = 0f;
            currentPictureIndex++;
            startPicture.GetComponent<UIBasicSprite>().mainTexture = pictures[currentPictureIndex];
            startPicture.GetComponent<UIBasicSprite>().depth = nextPicture.GetComponent<UIBasicSprite>().depth + 1;
            startPicture.FadeOut();
        }
        else
        {
            startPicture.onFadeOutOnFinish.RemoveListener(OnFadeOutFinishStartPictureHandler);
            nextPicture.onFadeOutOnFinish.RemoveListener(OnFadeOutFinishNextPictureHandler);
            startPicture.GetComponent<UIBasicSprite>().enabled = false;

            actionsOnFinish.Invoke();
        }
    }
}
