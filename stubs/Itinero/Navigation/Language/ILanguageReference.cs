// Stand-in for Itinero's instruction language interface (Itinero is not served).
namespace Itinero.Navigation.Language
{
    /// <summary>
    /// Translates an English instruction phrase or word.
    /// </summary>
    public interface ILanguageReference
    {
        string this[string value] { get; }
    }

    /// <summary>
    /// The English phrases as they are.
    /// </summary>
    public class DefaultLanguageReference : ILanguageReference
    {
        public string this[string value] => value;
    }
}
