/*
 * Three grid modes, and None is the default value.
 */
using System.Windows;
using System.Windows.Controls;
using Aurora.View;
using VisionCommon;

namespace MilUI
{
    internal enum eGridMode
    {
        None,
        Narrow,
        Wide,
    }
}
