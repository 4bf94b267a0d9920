// Stand-in for the Welririx framework (not the maker's code): the correspondence process setup component.
using System;
using Welririx.Core.Business;

namespace Welririx.Core.Correspondence
{
    public interface ICorrespondenceProcessSetup : IComponent
    {
        int CorrespondenceProcessSetupKey { get; set; }
        string Name { get; }
    }

    /// <summary>Row of table CorrespondenceProcessSetup(CorrespondenceProcessSetupKey, Name); key 1 is the "none" setup.</summary>
    [Serializable]
    public class CorrespondenceProcessSetup : Business.Component, ICorrespondenceProcessSetup
    {
        public CorrespondenceProcessSetup() : base("CorrespondenceProcessSetup", "CorrespondenceProcessSetupKey") { }

        public int CorrespondenceProcessSetupKey { get { return Key; } set { Key = value; } }
        public string Name { get { return GetString("Name"); } set { Set("Name", value); } }
    }
}
