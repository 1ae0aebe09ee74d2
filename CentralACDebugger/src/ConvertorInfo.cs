/*
 * Holds conversion options behind IConvertInfo. Two flags and a refrigerant type are set through
 * setters and read back through getters, and the type defaults to R22. Registration status is not
 * stored here and is read live from App.DbgContext.
 */
using InterfaceLib;

namespace CentralACDebugger
{
    public class ConvertorInfo : IConvertInfo
    {
        protected bool _hasUIConverted = false;
        protected bool _hasPresTempADConverted = false;
       
        public bool HasUIConverted() { return _hasUIConverted; }

        public bool HasPresTempADConverted()
        {
            return this._hasPresTempADConverted;
        }

        public RefrigerantType GetRefrigerantType()
        {
            return this._refType;
        }

        public bool IsRegisterd() { return App.DbgContext.IsRegistered; }

        public ConvertorInfo() {}

        public void SetUIConverted(bool isEnable) { _hasUIConverted = isEnable; }

        public void SetPresTempADConverted(bool isEnable)
        {
            this._hasPresTempADConverted = isEnable;
        }

        public void SetRefrigerantType(RefrigerantType refType)
        {
            this._refType = refType;
        }

        /// <summary>
        /// Default used until SetRefrigerantType is called.
        /// </summary>
        protected RefrigerantType _refType = RefrigerantType.R22;
    }
}
