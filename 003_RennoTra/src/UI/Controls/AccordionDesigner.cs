using System.ComponentModel;
using System.Windows.Forms.Design;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Дизайнер AccordionControl: контейнер DropZone доступен для размещения элементов в дизайнере форм.
    /// </summary>
    internal class AccordionDesigner : ParentControlDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            EnableDesignMode(((AccordionControl)component).DropZone, nameof(AccordionControl.DropZone));
        }
    }
}
