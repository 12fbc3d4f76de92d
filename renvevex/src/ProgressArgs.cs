/*
 * Mutable event data for progress reports: the constructor stores the current and maximum step
 * counts with cancellation off. Every field stays writable, so a handler can set Cancel on the
 * object it receives.
 */
using System;
namespace renvevex
{
    public class ProgressArgs : EventArgs
    {
        private int miValue;
        private int miMax;
        private bool mbCancel;

        /// <summary>
        /// No check ties piValue to piMax, so negative values or a value above Max are stored as
        /// given.
        /// </summary>
        public ProgressArgs(int piValue, int piMax)
        {
            miValue = piValue;
            miMax = piMax;
            mbCancel = false;
        }

        public int Value
        {
            get
            {
                return miValue;
            }
            set
            {
                miValue = value;
            }
        }
        public int Max
        {
            get
            {
                return miMax;
            }
            set
            {
                miMax = value;
            }
        }
        public bool Cancel
        {
            get
            {
                return mbCancel;
            }
            set
            {
                mbCancel = value;
            }
        }


    }
}
