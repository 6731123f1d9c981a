/*
 * Drives a radial Image fill toward a target fraction kept in m_Value, from 0 to 1, while callers
 * work in percent through Value, SetFillerSizeAsPercentage and the increment interfaces. Update
 * moves TransitoryValue toward the target at ProgressSpeed per second and draws it via
 * SetFillerSize. When TriggerOnComplete is set, it raises OnCompleteMethods on reaching a full
 * fill.
 */
using UnityEngine;
using UnityEngine.UI;
using ProgressBar.Utils;

namespace ProgressBar
{
    [RequireComponent(typeof(Image))]
    public class ProgressRadialBehaviour : MonoBehaviour, IIncrementable, IDecrementable
    {
        private Image m_Fill;
        private float m_Value;

        [SerializeField] private Text m_AttachedText;

        public float ProgressSpeed;
        public bool TriggerOnComplete;

        [SerializeField] private OnCompleteEvent OnCompleteMethods;

        public float Value
        {
            // Reports the target, not the drawn fill, as a rounded percent: a target of 0.456
            // reads as 46.
            get { return Mathf.Round(m_Value * 100); }
            set { SetFillerSizeAsPercentage(value); }
        }
        public float TransitoryValue
        {
            get;
            private set;
        }

        public bool isDone
        {
            get { return m_Value == 1; }
        }
        public bool isPaused
        {
            get { return TransitoryValue == m_Value; }
        }

        private void Start()
        {
            m_Fill = GetComponent<Image>();
            // Start zeroes the target, so a Value set before Start is discarded.
            m_Value = 0;
            SetFillerSize(0);
        }

        private void Update()
        {
            if (this.TransitoryValue != m_Value)
            {
                float change = this.m_Value - this.TransitoryValue;
                if (change > 0)
                {
                    // ProgressSpeed is in fill fractions per second, so a speed of 0.5 takes 2
                    // seconds to go from empty to full; any overshoot is snapped back to the
                    // target.
                    this.TransitoryValue += this.ProgressSpeed * Time.deltaTime;
                    if (this.TransitoryValue >= m_Value)
                    {
                        this.TransitoryValue = m_Value;
                    }
                }
                else if (change < 0)
                {
                    this.TransitoryValue -= this.ProgressSpeed * Time.deltaTime;
                    if (this.TransitoryValue <= m_Value)
                    {
                        this.TransitoryValue = m_Value;
                    }
                }

                if (this.TransitoryValue >= 1)
                {
                    this.TransitoryValue = 1;
                }
                else if (this.TransitoryValue < 0)
                {
                    this.TransitoryValue = 0;
                }

                SetFillerSize(this.TransitoryValue);

                // The snap makes TransitoryValue equal m_Value on the arrival frame, so a target
                // of 1 fires OnComplete once; later frames skip this block until the target
                // changes.
                if (this.TriggerOnComplete && this.isPaused && this.isDone)
                {
                    this.OnComplete();
                }
            }
        }

        public void SetFillerSize(float fill)
        {
            if (this.m_AttachedText)
            {
                // The optional text shows the drawn fill as a whole percent, for example 0.374 as
                // 37.
                this.m_AttachedText.text = Mathf.RoundToInt(fill * 100).ToString();
            }
            this.m_Fill.fillAmount = fill;
        }

        public void SetFillerSizeAsPercentage(float Percent)
        {
            // The input is a percent clamped to 0..100, so 150 stores 1.
            this.m_Value = Percent / 100;
            if (this.m_Value < 0)
                this.m_Value = 0;
            else if (this.m_Value > 1)
                this.m_Value = 1;
        }

        public void OnComplete()
        {
            this.OnCompleteMethods.Invoke();
        }

        #region Interfaces

        public void IncrementValue(float inc)
        {
            // Increments are percents too; only the upper bound is clamped here, and
            // DecrementValue clamps only the lower bound.
            this.m_Value += inc / 100;
            if (this.m_Value > 1)
            {
                this.m_Value = 1;
            }
        }
        public void DecrementValue(float dec)
        {
            this.m_Value -= dec / 100;
            if (this.m_Value < 0)
            {
                this.m_Value = 0;
            }
        }

        #endregion
    }
}
