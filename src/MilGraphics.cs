/*
 * Tracks the labels of graphics drawn into one MIL graphic list on one display, so they can be
 * removed together. A caller draws a graphic into the list and then calls Add, which reads the
 * list's last label and records it. The Set methods act on that last graphic in the list, not on
 * the recorded labels. Both Clear overloads disable the display's interactive control around the
 * deletions. Clone shares the same display and list ids but copies the recorded labels.
 */
using Matrox.MatroxImagingLibrary;
using System.Collections.Generic;

namespace MilUI
{
    public class MilGraphics
    {
        /// <summary>
        /// Codes passed unchanged to MdispControl, MgraControlList and MgraInquireList. Each is
        /// used only as its name says below.
        /// </summary>
        private const long InteractiveControl = 10564;
        private const long DeleteControl = 3;
        private const long SelectableControl = 50;
        private const long ResizableControl = 51;
        private const long RotatableControl = 52;
        private const long TranslatableControl = 53;
        private const long FixedAspectRatioControl = 1220;
        private const long SpecificFeaturesControl = 1778;
        private const long ListIndex = MIL.M_LIST;
        private const long LastLabelInquiry = 1520;
        /// <summary>
        /// A result from GetLastLabel equal to this value is treated as no graphic, so it is never
        /// recorded or configured.
        /// </summary>
        private static readonly MIL_ID NoLabel = (MIL_ID)536870912;

        /// <summary>
        /// The display and list ids belong to the caller. Nothing here frees them.
        /// </summary>
        MIL_ID _diplayId = MIL.M_NULL;
        MIL_ID _graphicListId = MIL.M_NULL;

        /// <summary>
        /// Labels in the order Add recorded them. Calling Add twice without drawing in between
        /// records the same label twice, because the list's last label has not changed.
        /// </summary>
        List<MIL_ID> _graphicLabels = new List<MIL_ID>();


        public MilGraphics(MIL_ID diplayId, MIL_ID graphicListId)
        {
            _diplayId = diplayId;
            _graphicListId = graphicListId;
        }

        /// <summary>
        /// Must follow the drawing call directly; otherwise it records whatever graphic is last in
        /// the list.
        /// </summary>
        public void Add()
        {
            var label = GetLastLabel();

            if (label != NoLabel)
            {
                _graphicLabels.Add(label);
            }
        }

        public void Clear()
        {
            // The display's interactive control is turned back on afterwards even if it was off
            // before Clear was called.
            MIL.MdispControl(_diplayId, InteractiveControl, MIL.M_DISABLE);
            for (int i = 0; i < _graphicLabels.Count; i++)
            {
                RemoveGraphic((MIL_INT)_graphicLabels[i]);
            }
            _graphicLabels.Clear();
            MIL.MdispControl(_diplayId, InteractiveControl, MIL.M_ENABLE);
        }

        /// <summary>
        /// Deletes the labels passed in, then empties the recorded list whether or not those labels
        /// were in it.
        /// </summary>
        public void Clear(List<MIL_INT> gl)
        {
            MIL.MdispControl(_diplayId, InteractiveControl, MIL.M_DISABLE);
            for (int i = 0; i < gl.Count; i++)
            {
                RemoveGraphic(gl[i]);
            }
            _graphicLabels.Clear();
            MIL.MdispControl(_diplayId, InteractiveControl, MIL.M_ENABLE);
        }

        /// <summary>
        /// Deletes the graphic but keeps its label recorded, so HasGraphicLabel and GetLocalIndex
        /// still find it.
        /// </summary>
        public void Remove(MIL_INT graphicLabel)
        {
            RemoveGraphic(graphicLabel);
        }

        private void RemoveGraphic(MIL_INT graphicLabel)
        {
            // An M_NULL label is skipped.
            if (graphicLabel != (MIL_INT)MIL.M_NULL)
            {
                // M_GRAPHIC_LABEL selects the graphic by its label; DeleteControl removes it from
                // the list.
                MIL.MgraControlList(_graphicListId, MIL.M_GRAPHIC_LABEL(graphicLabel), MIL.M_DEFAULT, DeleteControl, MIL.M_DEFAULT);
            }
        }

        public void SetSelectable(bool enable)
        {
            // Works on the last graphic in the list, which may not be one that Add recorded.
            var label = GetLastLabel();
            if (label != NoLabel)
            {
                MIL_INT mode = enable ? MIL.M_ENABLE : MIL.M_DISABLE;
                MIL.MgraControlList(_graphicListId, MIL.M_GRAPHIC_LABEL((MIL_INT)label), MIL.M_DEFAULT, SelectableControl, mode);
            }
        }

        //SetResizable
        public void SetResizable(bool enable)
        {
            var label = GetLastLabel();
            if (label != NoLabel)
            {
                MIL_INT mode = enable ? MIL.M_ENABLE : MIL.M_DISABLE;
                MIL.MgraControlList(_graphicListId, MIL.M_GRAPHIC_LABEL((MIL_INT)label), MIL.M_DEFAULT, ResizableControl, mode);
            }
        }
        public void SetRotatable(bool enable)
        {
            var label = GetLastLabel();
            if (label != NoLabel)
            {
                MIL_INT mode = enable ? MIL.M_ENABLE : MIL.M_DISABLE;
                MIL.MgraControlList(_graphicListId, MIL.M_GRAPHIC_LABEL((MIL_INT)label), MIL.M_DEFAULT, RotatableControl, mode);
            }
        }
        public void SetTranslatable(bool enable)
        {
            var label = GetLastLabel();
            if (label != NoLabel)
            {
                MIL_INT mode = enable ? MIL.M_ENABLE : MIL.M_DISABLE;
                MIL.MgraControlList(_graphicListId, MIL.M_GRAPHIC_LABEL((MIL_INT)label), MIL.M_DEFAULT, TranslatableControl, mode);
            }
        }

        /// <summary>
        /// The ratio is passed through as a double, with no enable flag.
        /// </summary>
        public void SetFixedAspectRatio(double ratio)
        {
            var label = GetLastLabel();
            if (label != NoLabel)
            {
                MIL.MgraControlList(_graphicListId, MIL.M_GRAPHIC_LABEL((MIL_INT)label), MIL.M_DEFAULT, FixedAspectRatioControl, ratio);
            }
        }

        public void SetSpecificFeature(bool enable)
        {
            var label = GetLastLabel();
            if (label != NoLabel)
            {
                MIL_INT mode = enable ? MIL.M_ENABLE : MIL.M_DISABLE;
                MIL.MgraControlList(_graphicListId, MIL.M_GRAPHIC_LABEL((MIL_INT)label), MIL.M_DEFAULT, SpecificFeaturesControl, mode);
            }
        }

        public MIL_ID GetLastLabel()
        {
            MIL_ID graphicLabel = MIL.M_NULL;
            // Reads LastLabelInquiry for the whole list into graphicLabel, which starts as M_NULL.
            MIL.MgraInquireList(_graphicListId, (MIL_INT)ListIndex, MIL.M_DEFAULT, LastLabelInquiry, ref graphicLabel);
            return graphicLabel;
        }

        /// <summary>
        /// A linear search over the recorded labels.
        /// </summary>
        public bool HasGraphicLabel(MIL_INT graphicLabel)
        {
            foreach (MIL_ID label in _graphicLabels)
            {
                if ((MIL_INT)label == graphicLabel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the position in Add order, or -1. After either Clear it is always -1.
        /// </summary>
        public int GetLocalIndex(MIL_INT graphicLabel)
        {
            for (int i = 0; i < _graphicLabels.Count; i++)
            {
                if ((MIL_INT)_graphicLabels[i] == graphicLabel)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The clone gets its own label list, but both objects point at the same MIL list. Clear on
        /// either one deletes the same graphics.
        /// </summary>
        public MilGraphics Clone()
        {
            MilGraphics newGraphic = new MilGraphics(_diplayId, _graphicListId);
            foreach (var label in _graphicLabels)
            {
                newGraphic._graphicLabels.Add(label);
            }
            return newGraphic;
        }
    }
}
