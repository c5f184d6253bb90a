/*
 * Plays a fade on the attached Animator. After more than frameDelay frames, with fading allowed
 * and the main menu hidden or absent, Update fires "Fadein" once and marks the animator started.
 * FadeIn and FadeOut only set triggers after that. OnFadeOutComplete raises onFadeoutComplete.
 */
using UnityEngine;
using UnityEngine.Events;
[RequireComponent(typeof(Animator))]
public class GameFadein : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent onFadeoutComplete;
    public int frameDelay = 10;
    public bool fadeinAllowed = true;
    private Animator animator;
    private int frameCount;
    private bool animatorStarted;
    public void FadeIn()
    {
        if (animatorStarted)
        {
            animator.SetTrigger("Fadein");
        }
    }
    public void FadeOut()
    {
        if (animatorStarted)
        {
            animator.SetTrigger("Fadeout");
        }
    }
    public void OnFadeOutComplete()
    {
        onFadeoutComplete.Invoke();
    }
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (!animatorStarted)
        {
            // With frameDelay 10, this passes once frameCount reaches 11, on the twelfth Update.
            if ((fadeinAllowed) && (frameCount > frameDelay))
            {
                if (MainGameMenu.me == null || MainGameMenu.me.MainMenu.m_bVisible == false)
                {
                    animatorStarted = true;
                    animator.SetTrigger("Fadein");
                }
            }
            frameCount++;
        }
    }
}
