// Stand-in for Actipro's SyntaxEditor text framework: a language, a keyed set of services (lexer, taggers, IntelliPrompt providers).
namespace ActiproSoftware.Text
{
    public interface ISyntaxLanguage
    {
        string Key { get; }

        T GetService<T>() where T : class;

        void RegisterService<T>(T service) where T : class;

        System.Collections.Generic.IEnumerable<T> GetServices<T>() where T : class;
    }
}
