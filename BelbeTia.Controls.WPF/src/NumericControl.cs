/*
 * A TextBox that keeps its text to a number within a range. On every text change it strips
 * characters other than digits, '.' and ',', parses the rest as a double and clamps it between Min
 * and Max. Writing the corrected text back raises OnTextChanged again, and that second pass finds
 * nothing to change, which ends the recursion.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace BelbeTia.Controls.WPF
{
    public class NumericControl : TextBox
    {
        public NumericControl()
            :base()
        {

        }

        /// <summary>
        /// Min starts at 0 and Max starts at int.MaxValue.
        /// </summary>
        private int min;
        public int Min
        {
            get { return min; }
            set { min = value; }
        }

        private int max = int.MaxValue;
        public int Max
        {
            get { return max; }
            set { max = value; }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            validateInputText();
            base.OnTextChanged (e);
        }

        private void validateInputText()
        {
            string s = Text;
            //** For values which are non digit
            for (int i = s.Length - 1; i >= 0; i--)
            {
                // Walks backwards so that removing a character does not shift the ones still to be
                // checked. A minus sign is removed too, so negative input cannot be typed.
                if (!Char.IsDigit(s[i]) && (s[i]) != '.' && (s[i]) != ',')
                {
                    s = s.Remove(i, 1);
                }
            }
            if (string.IsNullOrEmpty(s))
            {
                Text = string.Empty;
                return;
            }
            double inputValue = 0;
            try
            {
                // Double.Parse uses the current culture, so whether '.' or ',' is the decimal
                // separator depends on that culture.
                inputValue = Double.Parse(s);
            }
            catch
            {
                // Not a number (two separators, say): only the filtered characters are kept.
                if (string.Compare(s, Text) != 0)
                {
                    this.Text = s;
                }
                return;
            }
            double inputValueForComparision = inputValue;
            //** Number greater than max value not allowed
            if (inputValue > max)
            {
                inputValue = max;
            }
            //** Number lesser than min value not allowed
            if (inputValue < min)
            {
                inputValue = min;
            }

            // Only a clamped value is reformatted; otherwise the filtered text is kept as typed.
            // Example: with Max 100, the input "250" becomes "100".
            if (inputValue != inputValueForComparision)
            {
                s = inputValue.ToString();
            }
            if (string.Compare(s, Text) != 0)
            {
                this.Text = s;
            }
        }

    }
}
