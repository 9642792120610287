/*
 * A WPF user control that offers an activation flag, false by default, and a description text,
 * empty by default, as dependency properties that bind two-way by default; it sets itself as its
 * own DataContext so its XAML can bind straight to these properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// PatternInfoView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PatternInfoView : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Static initializers run in textual order, so this field must stay above both
        /// registrations; otherwise they would receive null as the owner type.
        /// </summary>
        public static Type _classType = typeof(PatternInfoView);
        /// <summary>
        /// BindsTwoWayByDefault makes a binding without an explicit Mode write changes back to its
        /// source.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty =
            DependencyProperty.Register(
                                            "IsActivated",
                                            typeof(bool),
                                            _classType,
                                            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(
                                            "Description",
                                            typeof(string),
                                            _classType,
                                            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsActivated
        {
            // Bindings and XAML call GetValue and SetValue directly, so logic added to these
            // accessors would not run for them.
            get { return (bool)(GetValue(IsActivatedProperty)); }
            set { SetValue(IsActivatedProperty, value); }
        }

        public string Description
        {
            get { return (string)(GetValue(DescriptionProperty)); }
            set { SetValue(DescriptionProperty, value); }
        }
        #endregion Dependency Properties

        public PatternInfoView()
        {
            InitializeComponent();
            // Bindings set on this control without an explicit source now resolve against the
            // control itself, not against an inherited DataContext.
            DataContext = this;
        }
    }
}
