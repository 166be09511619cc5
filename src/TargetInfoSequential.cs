/*
 * Wraps a RAPID target record with a Subsequent flag that starts false; the hot-edit list's trash
 * bin clears the flag on the item after a removed target.
 */
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    class TargetInfoSequential : TargetInfo
    {
        bool _subsequent;
        /// <summary>
        /// Copies name, URL, text range and symbol URL from the given record into the base.
        /// </summary>
        public TargetInfoSequential(DRAVEVIO.Robotics.Dcl.Rapid.TargetInfo ti) : base(ti.Name, ti.Url, ti.TextRange, ti.SymbolUrl)
        {
            this.Subsequent = false;
        }
        public bool Subsequent
        {
            set
            {
                this._subsequent = value;
            }
            get
            {
                return this._subsequent;
            }
        }
    }
}
