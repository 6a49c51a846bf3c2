using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>A plug-in that the program loads to extend its main window and presets.</summary>
    public interface IAppExtender
    {
        void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider, IPropMan propman, string regKey);

        object DoAction(Defs.ACT action, Form form, object obj1, object obj2, object obj3 = null);

        object DoAction(string action, Form form, object obj1, object obj2, object obj3 = null);

        object Get(string name);

        object Get(Defs.PN name);
    }

    /// <summary>The extender used when no plug-in is loaded: it does nothing and knows nothing.</summary>
    public class DummyExtender : IAppExtender
    {
        public void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider, IPropMan propman, string regKey)
        {
        }

        public object DoAction(Defs.ACT action, Form form, object obj1, object obj2, object obj3 = null)
        {
            return null;
        }

        public object DoAction(string action, Form form, object obj1, object obj2, object obj3 = null)
        {
            return null;
        }

        public object Get(string name)
        {
            return null;
        }

        public object Get(Defs.PN name)
        {
            return null;
        }
    }

    /// <summary>The forms whose texts follow the program's language.</summary>
    public interface ILocalizedFormList
    {
        string CurrentCulture { get; }
    }

    /// <summary>The program's fixed properties and the code objects it loads by name.</summary>
    public interface IPropMan
    {
        object GetCodeObject(string name);

        object GetObject(string name);

        string this[string name] { get; }

        bool ContainsKey(string name);
    }
}
