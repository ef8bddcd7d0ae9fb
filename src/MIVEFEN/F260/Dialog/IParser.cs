/*
 * Parser contract that parses one line with settings, reports success, and declares supported
 * sections.
 */
namespace MIVEFEN.F260.Dialog
{
    public interface IParser
    {
        bool ParseLine<T>(ParserSettings settings, string line) where T : DialogLine;
        bool SupportsSection(string section);
    }
}
