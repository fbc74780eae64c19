// Stand-in for NetOffice.OfficeApi's command bars (CommandBars, CommandBar, CommandBarControls,
// CommandBarControl, CommandBarButton): the context menus of the in-memory Excel. A bar asked for
// by name exists from then on, empty until controls are added; OnAction names the macro to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi
{
    public class CommandBars : COMObject, IEnumerable<CommandBar>
    {
        private readonly List<CommandBar> _bars = new List<CommandBar>();

        public int Count => _bars.Count;

        public CommandBar this[object index]
        {
            get
            {
                if (!(index is string name)) return _bars[Convert.ToInt32(index) - 1];
                // A name that matches no bar makes and keeps a new empty bar here, whereas Office
                // raises an error for a command bar name it does not know.
                var bar = _bars.FirstOrDefault(b => b.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (bar == null) _bars.Add(bar = new CommandBar(name));
                return bar;
            }
        }

        public IEnumerator<CommandBar> GetEnumerator() => _bars.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommandBar : COMObject
    {
        internal CommandBar(string name) { Name = name; Controls = new CommandBarControls(); }
        public string Name { get; }
        public CommandBarControls Controls { get; }
        public bool Visible { get; set; }

        /// <summary>The first control (searched in this bar) of the given type, id and tag; null when there is none.</summary>
        public CommandBarControl FindControl(object type = null, object id = null, object tag = null, object visible = null, object recursive = null)
            => Controls.FirstOrDefault(c => (type == null || type == Type.Missing || (int)c.Type == Convert.ToInt32(type))
                                          && (id == null || id == Type.Missing || c.Id == Convert.ToInt32(id))
                                          && (!(tag is string t) || c.Tag == t)
                                          && (!(visible is bool v) || !v || c.Visible));
    }

    public class CommandBarControls : COMObject, IEnumerable<CommandBarControl>
    {
        private readonly List<CommandBarControl> _list = new List<CommandBarControl>();

        public int Count => _list.Count;
        public CommandBarControl this[object index] => _list[Convert.ToInt32(index) - 1];

        /// <summary>Adds a control before the 1-based position (at the end when none is given).</summary>
        public CommandBarControl Add(object type = null, object id = null, object parameter = null, object before = null, object temporary = null)
        {
            // The temporary flag is dropped, so every control stays until it is deleted, while in
            // Office a temporary control goes when the application closes.
            var kind = type == null ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(type);
            var control = kind == MsoControlType.msoControlButton ? new CommandBarButton(this) : new CommandBarControl(this);
            control.Type = kind;
            control.Id = id == null ? 1 : Convert.ToInt32(id);
            control.Parameter = parameter as string;
            var at = before == null ? _list.Count : Convert.ToInt32(before) - 1;
            _list.Insert(Math.Max(0, Math.Min(at, _list.Count)), control);
            return control;
        }

        internal int IndexOf(CommandBarControl c) => _list.IndexOf(c) + 1;
        internal void Remove(CommandBarControl c) => _list.Remove(c);

        public IEnumerator<CommandBarControl> GetEnumerator() => _list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommandBarControl : COMObject
    {
        private readonly CommandBarControls _owner;
        internal CommandBarControl(CommandBarControls owner) { _owner = owner; }

        public int Id { get; internal set; }
        public int Index => _owner.IndexOf(this);
        public MsoControlType Type { get; internal set; }
        public string OnAction { get; set; }
        public string Caption { get; set; }
        public string Tag { get; set; }
        public string Parameter { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }

        public void Delete(object temporary = null) => _owner.Remove(this);
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton(CommandBarControls owner) : base(owner) { }
        public MsoButtonStyle Style { get; set; }
        public int FaceId { get; set; }
    }
}
