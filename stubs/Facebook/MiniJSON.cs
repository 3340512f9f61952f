// Stand-in for the Facebook SDK's MiniJSON helper (Facebook.Unity.MiniJSON): the game imports the
// namespace and calls none of it.
namespace Facebook.Unity.MiniJSON
{
    public static class Json
    {
    }
}
