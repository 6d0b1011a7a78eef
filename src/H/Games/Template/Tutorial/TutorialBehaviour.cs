/*
 * Fades a set of tutorial graphics in when the object is enabled, then plays its Animation clip on
 * unscaled time so it runs even while the game's time scale is zero. Hide fades the graphics out
 * and deactivates the object. Each fade is one DOTween sequence of parallel alpha tweens, and a
 * new fade discards the previous sequence. isActive ties the two halves together: Hide clears it,
 * which ends the animation loop on its next frame.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace H.Games.Template.Tutorial
{
    [RequireComponent(typeof(Animation))]
    public class TutorialBehaviour : MonoBehaviour
    {
        [SerializeField] private List<MaskableGraphic> tutorialComponents;

        [SerializeField] private float fadeTime = .5F;
        
        bool isActive;
        
        private Animation anim;
        
        private Sequence fadeSequence;

        void Awake()
        {
            anim = GetComponent<Animation>();
            // Without an Animation the object disables itself, since the playback coroutine reads
            // anim.clip.
            if(anim == null)
                gameObject.SetActive(false);
        }

        void OnEnable()
        {
            ResetGraphicAlpha();
            Show();
        }

        void ResetGraphicAlpha()
        {
            foreach (MaskableGraphic graphic in tutorialComponents)
            {
                // Adds one to alpha, so graphics left at zero by an earlier fade-out start opaque
                // again before fading in.
                graphic.color += new Color(0F, 0F, 0F, 1F);
            }
        }
        
        /// <summary>
        /// Shows the tutorial
        /// </summary>
        void Show()
        {
            isActive = true;
            FadeIn();
        }
        
        public void Hide()
        {
            isActive = false;
            FadeOut();
        }
        
        void FadeIn()
        {
            Fade(true, Play);
        }

        void FadeOut()
        {
            Fade(false, Deactivate);
        }
        
        void Fade(bool fadeIn, TweenCallback onComplete = null)
        {
            // Kill with true completes any running fade before discarding it, so a new fade never
            // overlaps the old one.
            fadeSequence.Kill(true);
            
            fadeSequence = DOTween.Sequence();
            // An update flag of true makes the sequence ignore Time.timeScale, matching the
            // unscaled animation playback.
            fadeSequence.SetUpdate(true);

            foreach(var alphaLerpObject in tutorialComponents)
            {
                // From() fades in from zero up to each graphic's present alpha, while fade-out
                // goes down to zero. Join runs all graphics in parallel, so the whole fade lasts
                // fadeTime.
                fadeSequence = fadeIn ? 
                    fadeSequence.Join(alphaLerpObject.DOFade(0F, fadeTime).From()) 
                    :
                    fadeSequence.Join(alphaLerpObject.DOFade(0F, fadeTime));
            }

            fadeSequence.OnComplete(onComplete);
            fadeSequence.Play();
        }
        
        void Deactivate()
        {
            gameObject.SetActive(false);
        }
        
        void Play()
        {
            StartCoroutine(PlayAnimationUnscaled());
        }

        IEnumerator PlayAnimationUnscaled()
        {
            anim.Play();

            var currentTime = 0F;
            var clipLength = anim.clip.length;
            var animationState = anim[anim.clip.name];

            // The loop runs until Hide clears isActive or the Animation stops playing.
            while (anim.isPlaying && isActive)
            {
                //Scale time
                currentTime = Mathf.Min(clipLength, currentTime + Time.unscaledDeltaTime);

                //Calculate time step
                var step = currentTime / clipLength;
                // Normalized time is set by hand from unscaled delta time. Example: a 2 s clip
                // after 0.5 s of unscaled time gets 0.25.
                animationState.normalizedTime = step;

                //If animation ended = restart
                if (currentTime >= clipLength && animationState.wrapMode == WrapMode.Loop)
                {
                    // Only looping clips wrap back to zero; other clips stay at their end with a
                    // step of 1.
                    currentTime = 0F;
                }

                //Wait for end of frame
                yield return new WaitForEndOfFrame();
            }

            anim.Stop();
        }
    }
}
