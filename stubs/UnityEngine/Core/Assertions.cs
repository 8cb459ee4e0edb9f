// Stand-in for Unity's UnityEngine.Assertions namespace: src imports it (DemoManager) but calls none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
