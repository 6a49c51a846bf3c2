using System.Collections.Generic;
using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// Base of a form's layout adjuster: the form's code overrides the Adjust steps that move its
    /// controls after a language or DPI change. Init records the form it works on and the form's
    /// first dimensions (specificFlags[0] height, specificFlags[1] width) and marks the adjuster
    /// Initialized; Get hands such values back by number.
    /// </summary>
    public abstract class LayoutAdjusterBase
    {
        protected Form resizeForm;

        /// <summary>Values of the form that the derived adjuster reads back in Get: [0] height, [1] width.</summary>
        protected object[] specificFlags = new object[] { 0, 0 };

        /// <summary>Dimensions measured once and kept by the derived adjuster under its own keys.</summary>
        protected Dictionary<string, int> initialDimensionsWidth = new Dictionary<string, int>();

        public bool Initialized { get; private set; }

        public virtual void Init(Form resizeForm = null)
        {
            this.resizeForm = resizeForm;
            if (resizeForm != null)
            {
                specificFlags[0] = resizeForm.Height;
                specificFlags[1] = resizeForm.Width;
            }
            Initialized = true;
        }

        /// <summary>Runs the DPI step, then the language step.</summary>
        public virtual void Adjust(bool onProcess, bool layouting)
        {
            AdjustOnDpiChange();
            AdjustOnCultureChange(onProcess);
        }

        public virtual void AdjustOnCultureChange(bool onProcess)
        {
        }

        public virtual void AdjustOnDpiChange()
        {
        }

        /// <summary>The DPI step for one program; without a program-specific override it is the common one.</summary>
        public virtual void AdjustOnDpiChange(string productCode)
        {
            AdjustOnDpiChange();
        }

        public virtual object Get(int ctrlId)
        {
            return specificFlags[ctrlId];
        }
    }
}
