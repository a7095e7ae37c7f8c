// Stand-in for the string extension IsNullOrEmpty() of the package behind Volo.Abp.Core, which no
// registry here serves.
namespace System
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);
    }
}
