/*
 * Keeps named settings for form tests in an in-memory dictionary. COM callers fill it with
 * SetParameter and empty it with Clear, and other code in the assembly reads it through the
 * internal Settings property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// Класс настроек для тестирования форм
    /// </summary>
    [Guid("405E59D4-2AE4-4FD6-BB00-D40AB95CF2DB"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    [Description("Класс настроек для тестирования форм")]
    public class FormSettings: IFormSettings
    {
        internal Dictionary<string,object> Settings { get; } = new Dictionary<string, object>();
        
        public void Clear()
        {
            Settings.Clear();
        }

        public void SetParameter(string name, object value)
        {
            // Setting an existing name overwrites its value, and no name is checked against a
            // parameter list; a null name throws.
            Settings[name] = value;
        }
        
    }
}
