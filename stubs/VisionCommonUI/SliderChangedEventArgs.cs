// Stand-in for the vision framework UI's slider change arguments (VisionCommonUI): the new value.
using System;

namespace VisionCommonUI
{
    public class SliderChangedEventArgs : EventArgs
    {
        public double NewValue { get; }

        public SliderChangedEventArgs(double newValue)
        {
            NewValue = newValue;
        }
    }
}
