/*
 * A user control whose own dependency properties, Enabled, ItemsSource and SelectedItem, are what
 * its XAML content binds to, while a parent binds these to its view model. All three default to
 * two-way binding, so a selection made inside the control flows back to the parent's source
 * without setting Mode on the binding.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// FixtureSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixtureSettingView : UserControl
    {
        #region "DataBinding 변수"

        /// <summary>
        /// Static initializers run in declaration order, so this must stay above the registrations
        /// that pass it as owner type; placed below them it would still be null.
        /// </summary>
        public static System.Type _classType = typeof(FixtureSettingView);
        #region Enabled
        /// <summary>
        /// Defaults to false until a binding supplies a value.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), _classType,
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool Enabled
        {
            get
            {
                return (bool)GetValue(EnabledProperty);
            }
            set
            {
                SetValue(EnabledProperty, value);
            }
        }
        #endregion
        #region ItemsSource
        public static readonly DependencyProperty ItemsSourceProperty =
           DependencyProperty.Register("ItemsSource", typeof(IEnumerable), _classType,
               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        #endregion
        #region SelectedItem
        /// <summary>
        /// Typed as object so any item from ItemsSource can be held.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
           DependencyProperty.Register("SelectedItem", typeof(object), _classType,
               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion

        #endregion
        #region 생성자 / 소멸자
        public FixtureSettingView()
        {
            InitializeComponent();
            // The control's content, not the control, takes it as DataContext, so its XAML binds to
            // these properties while bindings on it from a parent keep the parent's DataContext.
            ((FrameworkElement)this.Content).DataContext = this;
        }
        #endregion

    }
}
