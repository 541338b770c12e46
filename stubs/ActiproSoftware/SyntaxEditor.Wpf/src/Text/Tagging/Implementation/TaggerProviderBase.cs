// Stand-in for Actipro's SyntaxEditor text framework: the base of a provider of one kind of tagger.
namespace ActiproSoftware.Text.Tagging.Implementation
{
    public abstract class TaggerProviderBase<TTagger>
    {
    }
}
