/*
 * Feeds card images and rank sprite indices into the animation controller and points the OK button
 * at the caller; Play then just activates the object.
 */
using UnityEngine;

public class CardGetAnimationController : MonoBehaviour 
{
    public AnimationController animationController;
    public UIButtonMessage okButton;
	public MeshRenderer card;

    public void Initialize(GameObject caller, Texture2D[] cardImages, int[] cardRankIndices)
    {
        okButton.target = caller;
        animationController.textures = cardImages;
        animationController.spriteIndices = cardRankIndices;
    }

    public void Play()
    {
        gameObject.SetActive(true);
    }
}
