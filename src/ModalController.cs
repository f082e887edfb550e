/*
 * Shows and hides one popup scene's hierarchy and switches its "Modal Camera" between clearing
 * depth and clearing to a solid color. At the start of any transition, the main camera's root
 * comes back and the modal camera clears only depth, so the scene behind shows. After a forward
 * transition, the main root can be turned off and the modal camera clears solid. A reverse
 * transition ends by disabling the popup, and destroys its root when destroyOnTransitionEnd is
 * set.
 */
using UnityEngine;

public class ModalController : MonoBehaviour
{
    #region Fields
    public bool disabledOnStart;
    public bool destroyOnTransitionEnd;
    private GameObject _mainCameraRoot;
    public bool disableParentOnShow = true;

    #endregion

    #region Unity methods

    public void Awake()
    {
        // The main camera root is found only if a ModalManager already exists; otherwise it stays
        // null and is never toggled.
        if (ModalManager.Instance != null)
        {
            _mainCameraRoot = NGUITools.GetRoot(ModalManager.Instance.MainCamera);
        }
    }

    #endregion

    /// <summary>
    ///  表示メソッド
    /// </summary>
    public void SetEnabled()
    {
        BeatUtil.EnableChildren(NGUITools.GetRoot(gameObject), true);
    }

    /// <summary>
    ///  非表示メソッド
    /// </summary>
    public void SetDisabled()
    {
        // Depth is set before hiding, so the next show starts see-through until its transition
        // ends.
        SetClearFlag(CameraClearFlags.Depth);

        ResetTransition();

        BeatUtil.EnableChildren(NGUITools.GetRoot(gameObject), false);
    }

    /// <summary>
    ///  非アニメーション式表示メソッド
    /// </summary>
    public void ShowImmidiately()
    {
        SetEnabled();
        // Shows the popup with a solid clear at once and resets any transition with true, without
        // playing an animation.
        SetClearFlag(CameraClearFlags.SolidColor);

        SATransition transition = GetComponentInChildren<SATransition>();
        if (transition != null)
        {
            transition.ResetTransition(true);
        }
    }

    public void OnClose()
    {
        SATransition transition = GetComponentInChildren<SATransition>();
        if (transition != null)
        {
            // Closing starts the transition out; OnTransitionEnd with reverse set then disables
            // the popup.
            transition.StartTransitionOut(0f);
        }
    }

    private void ResetTransition()
    {
        SATransition transition = GetComponentInChildren<SATransition>();
        if (transition != null)
        {
            transition.ResetTransition(false);
        }
    }

    #region NGUI callback

    private void OnTransitionStart(bool reverse)
    {
        if (_mainCameraRoot != null)
        {
            _mainCameraRoot.SetActive(true);
        }
        SetClearFlag(CameraClearFlags.Depth);
    }

    private void OnTransitionEnd(bool reverse)
    {
        // With disableParentOnShow off, the main scene keeps rendering behind the open popup.
        if (!reverse && _mainCameraRoot != null && disableParentOnShow)
        {
            _mainCameraRoot.SetActive(false);
            SetClearFlag(CameraClearFlags.SolidColor);
        }
        if (reverse)
        {
            // Runs before the destroy check, so a popup being destroyed is disabled first.
            this.SetDisabled();
        }
        if (reverse && destroyOnTransitionEnd)
        {
            Destroy(NGUITools.GetRoot(this.gameObject));
        }
    }

    #endregion

    public void SetClearFlag(CameraClearFlags flags)
    {
        Camera[] targets = GetComponentsInChildren<Camera>();
        foreach (var target in targets)
        {
            // Only cameras whose object is named exactly "Modal Camera" are changed.
            if (target.gameObject.name == "Modal Camera")
            {
                target.clearFlags = flags;
            }
        }
    }
}
