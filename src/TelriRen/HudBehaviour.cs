/*
 * Drives the in-level HUD: star slots that fill and pulse as stars are collected, plus a shop
 * button and sound controls that hide once play starts. While enabled it listens on the global
 * hub, resetting on GameRestarted, filling the next star on StarCollected and hiding the controls
 * on PlayerTappedToStart. The static ShowNewSkin flag, set when a skin is won, shows a pulsing
 * notice until the shop is opened.
 */
using System.Xml.Serialization;
using Game.ScriptableObjects;
using GameAnalyticsSDK;
using TelriRen.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace TelriRen
{
    public class HudBehaviour : MonoBehaviour
    {

        public Image[] Stars;
        public Sprite Collected;
        public Sprite NotCollected;

        public GameObject Container;
        public static bool ShowNewSkin = false;
        public Text NewSkinText;
        public GameObject ShopButton;
        public GameObject SoundContainer;

        private Vector3 _tweenScale;
        private int _current;

        private void Awake() {
            NewSkinText.gameObject.SetActive(ShowNewSkin);
            if (ShowNewSkin) {
                LeanTween.scale(NewSkinText.gameObject, NewSkinText.transform.localScale * 1.1f, 0.25f).setLoopPingPong().setEase(LeanTweenType.easeInOutSine);
            }
        }

        private void OnEnable()
        {
            // Reset runs before the listeners connect, so the HUD starts clean each time it is
            // enabled.
            Reset();
            GlobalHub.Connect(Messages.StarCollected, OnStarCollected);
            GlobalHub.Connect(Messages.GameRestarted, Reset);
            GlobalHub.Connect(Messages.PlayerTappedToStart, HideItAll);
        }

        private void OnDisable()
        {
            GlobalHub.Disconnect(Messages.StarCollected, OnStarCollected);
            GlobalHub.Disconnect(Messages.GameRestarted, Reset);
            GlobalHub.Disconnect(Messages.PlayerTappedToStart, HideItAll);
        }

        private void HideItAll()
        {

            SoundContainer.SetActive(false);
            ShopButton.SetActive(false);
        }

        private void ShowItAll()
        {

            SoundContainer.SetActive(true);
            ShopButton.SetActive(true);
        }

        private void Reset()
        {
            // The tween target is twice the first star's scale with z kept, so the pulse stays
            // flat.
            _tweenScale = Stars[0].transform.localScale;
            _tweenScale *= 2f;
            _tweenScale.z = Stars[0].transform.localScale.z;

            for (int i = 0; i < Stars.Length; i++) {
                Stars[i].sprite = NotCollected;
            }
            _current = 0;
            ShowItAll();
        }

        public void OpenShop()
        {
            ShowNewSkin = false;
            NewSkinText.gameObject.SetActive(ShowNewSkin);
            Application.LoadLevelAdditive("ShopScene");
        }

        private void OnStarCollected()
        {
            var image = Stars[_current];
            image.sprite = Collected;

            // _current is both the next slot to fill and the number of stars collected; only Reset
            // sets it back to 0.
            _current++;

            // The fourth star pulses the whole container to 1.5 times its size; the other stars
            // pulse to 0.75 of the doubled scale, so a star at scale 1 grows to 1.5 and back.
            if (_current == 4) {
                LeanTween.scale(Container, Container.transform.localScale * 1.5f, 0.25f).setEase(LeanTweenType.easeSpring).setLoopPingPong(1);
            }
            else {
                LeanTween.scale(image.gameObject, _tweenScale * 0.75f, 0.25f).setEase(LeanTweenType.easeSpring).setLoopPingPong(1);
            }
        }
    }
}
