// Stand-in for the Welririx framework (not the maker's code): placeholder so the assembly builds.
namespace Welririx.Core { }
