 namespace RennoTra.Forms
{
    using System;
    using System.Windows.Forms;
    /// <summary>
    /// The form disposer
    /// </summary>
    internal class FormDisposer : IDisposable
    {
        /// <summary>
        /// Lets a using block or another IDisposable owner dispose the wrapped form when its scope
        /// ends.
        /// </summary>
        private readonly Form _form;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FormDisposer"/> class.
        /// </summary>
        /// <param name="form">The form which is going to be disposed.</param>
        public FormDisposer(Form form)
        {
            _form = form;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes the form itself, not only its components.
            _form.Dispose();
        }
    }
}
