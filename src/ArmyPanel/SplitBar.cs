/*
 * Slider bar for picking how many of a stack to split off, from 1 up to the full count, with the
 * bar image's fill mirroring the slider position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ArmyPanel
{
    public class SplitBar : Bar
    {
        public Slider _slider;

        private float _margin = 55;
        private float _range = 190;

        public void SetCount(int count)
        {
            _slider.minValue = 1;
            _slider.maxValue = count;
            _slider.value = count;
        }

        public int GetCount() { return (int)_slider.value; }

        private void Update()
        {
            if (!_isVisible) return;
            // Maps the slider onto 0 to 1: with count 5 and value 3 this gives (3-1)/(5-1) = 0.5.
            float fillAmount = (_slider.value - _slider.minValue) / (_slider.maxValue - _slider.minValue);
            _image.fillAmount = fillAmount;
        }
    }
}
