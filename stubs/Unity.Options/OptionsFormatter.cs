// Stand-in for the options library.
using System.Text;

namespace Unity.Options
{
    /// <summary>
    /// Writes option names as the command line spells them: --kebab-case-name.
    /// </summary>
    public static class OptionsFormatter
    {
        public static string NameFor<T>(string memberName)
        {
            var name = new StringBuilder("--");
            for (int i = 0; i < memberName.Length; i++)
            {
                var c = memberName[i];
                if (char.IsUpper(c) && i > 0 && (char.IsLower(memberName[i - 1]) || char.IsDigit(memberName[i - 1])))
                    name.Append('-');
                name.Append(char.ToLowerInvariant(c));
            }
            return name.ToString();
        }
    }
}
