/*
 * Folds its group box down to a 25-pixel strip that shows only the caption and arrow, and unfolds
 * it back to a height fixed at construction. Clicks on the box or arrow, and the Expanded setter,
 * all go through Collapse and Expand, which keep the _collapsed flag, show or hide every child
 * except the arrow and swap the arrow image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Компонент контрола для отображения в виде раскрывающегося контейнера.
    /// Akkordion control.
    /// </summary>
    [Designer(typeof(AccordionDesigner))]
    public partial class AccordionControl : UserControl
    {
      const int COLLAPSED_HEIGHT = 25;
      readonly int _expandedHeight;
      bool _collapsed;

      public bool Expanded
      {
        get => !_collapsed;
        set
        {
          if(value)
            Expand();
          else
            Collapse();

          _collapsed = !value;
        }
      }

      /// <summary>
      /// Конструктор компонента контрола для отображения в виде раскрывающегося контейнера.
      /// Constructor for akkordion control.
      /// </summary>
      public AccordionControl()
      {
        InitializeComponent();

            DoubleBuffered = true;

            mainGB.Click += AdditionalSettingsOpen_Click;

            ArrowPB.Click += AdditionalSettingsOpen_Click;

            ArrowPB.BackColor = mainGB.BackColor;

            // Keeps the arrow 10 pixels from the right edge; at width 365 with a 17-pixel arrow,
            // Left becomes 338.
            Resize += (s, e) => ArrowPB.Left = (Width - ArrowPB.Width) - 10;

            // Collapsing on Load instead of here also hides children added to DropZone before the
            // control is first shown.
            Load += (s, e) => Collapse();

            // Taken once from the designer's box height: 144 + 5 = 149 pixels.
            _expandedHeight = mainGB.Size.Height + 5;
      }

      /// <summary>
      /// Компонент контрола для отображения в виде раскрывающегося контейнера. Возвращает контейнер с кнопками.
      /// Akkordion control. Returns container with buttons.
      /// </summary>
      [Category("Appearance")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public GroupBox DropZone => mainGB;

      private void AdditionalSettingsOpen_Click(object sender, EventArgs e)
      {
        if(_collapsed)
          Expand();
        else
          Collapse();
      }

      private void Collapse()
      {
        GetContainedControls().ForEach(control => control.Visible = false);
        ArrowPB.BackgroundImage = RS.ExpandArrow;
        ArrowPB.BackColor = SystemColors.ButtonHighlight;

        Size = new Size(Width, COLLAPSED_HEIGHT);
        _collapsed = true;
      }

      private void Expand()
      {
        GetContainedControls().ForEach(control => control.Visible = true);
        ArrowPB.BackgroundImage = RS.HideArrow;
        ArrowPB.BackColor = SystemColors.ButtonHighlight;

        Size = new Size(Width, _expandedHeight);
        _collapsed = false;
      }

      /// <summary>
      /// Leaves out the arrow so it stays visible and clickable while collapsed.
      /// </summary>
      private IEnumerable<Control> GetContainedControls()
        => mainGB.Controls.Cast<Control>().Where(c => c != ArrowPB);
    }
}
