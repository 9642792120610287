/*
 * A position pad that exposes MoveStep and ArrowClickCmd as dependency properties for a hosting
 * view to bind. MoveStep binds two-way by default and starts at 10.0.
 */
using AuroraUIComponent.UserControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MilUI
{
    /// <summary>
    /// UCPositionControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UCPositionControl : UserControl
    {
        /// <summary>
        /// Static initializers run in textual order, so this owner type is set before the
        /// registrations below use it.
        /// </summary>
        public static Type _classType = typeof(UCPositionControl);

        public static readonly DependencyProperty MoveStepProperty =
            DependencyProperty.Register("MoveStep", typeof(double), _classType, new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ArrowClickCmdProperty =
            DependencyProperty.Register("ArrowClickCmd", typeof(ICommand), _classType);

        public double MoveStep
        {
            get { return (double)GetValue(MoveStepProperty); }
            set { SetValue(MoveStepProperty, value); }
        }

        public ICommand ArrowClickCmd
        {
            get { return (ICommand)GetValue(ArrowClickCmdProperty); }
            set { SetValue(ArrowClickCmdProperty, value); }
        }

        public UCPositionControl()
        {
            InitializeComponent();
            // Makes the control its own binding source for its XAML; bindings set on this control
            // from a parent also resolve against it unless they name a source.
            DataContext = this;
        }
    }
}
