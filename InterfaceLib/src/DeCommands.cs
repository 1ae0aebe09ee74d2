/*
 * A named container with three command tables, each keyed by string. The tables are created with
 * the object and exposed only through getters, so callers fill and read them in place and can
 * never replace them.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    public class DeCommands
    {   
        private Dictionary<string, DeCommandBase> _subCommands = new Dictionary<string, DeCommandBase>();
        
        private Dictionary<string, DeCommandBase> _topCommands = new Dictionary<string, DeCommandBase>();
        private Dictionary<string, DeCommandBase> _top1Commands = new Dictionary<string, DeCommandBase>();

        public string Name
        {
            get;
            set;
        }

        public Dictionary<string, DeCommandBase> SubCommands
        {
            get { return _subCommands; }
        }
        
        public Dictionary<string, DeCommandBase> TopCommands
        {
            get { return _topCommands; }
        }

        public Dictionary<string, DeCommandBase> Top1Commands
        {
            get { return _top1Commands; }
        }
        
    }
}
