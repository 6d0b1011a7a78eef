/*
 * A bonus button that shows how many galaxies can be skipped, writes that number into its label
 * and raises events when it is shown or clicked.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Extensions = CalsaLio.Utils.Extensions.UnityActionExtensionMethods;

namespace CalsaLio.Economy.Currency.Bonus
{
    public class SkipGalaxiesButton : Strange.HButton
    {
        [SerializeField] private Text amountField;

        public static SkipGalaxiesButton Ref { get; private set; }
        public int Amount { get; private set; }

        public event UnityAction<int> OnShow;
        public event UnityAction OnClick;

        protected override void Awake()
        {
            base.Awake();
            // Ref points at whichever instance last ran Awake, and that instance starts hidden.
            Ref = this;
            Hide();
        }

        public void Show(int galaxiesAmount)
        {
            Amount = galaxiesAmount;
            gameObject.SetActive(true);
            // Each run of digits in the current label text becomes the new number, so "Skip 3
            // galaxies" shown with 5 reads "Skip 5 galaxies".
            amountField.text = Regex.Replace(amountField.text, @"\d+", galaxiesAmount.ToString());
            Extensions.Dispatch(OnShow, galaxiesAmount);
        }

        public void Click()
        {
            Extensions.Dispatch(OnClick);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
