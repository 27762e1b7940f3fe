// Stand-in for Mono.Android's Java.Lang.ICharSequence: text; ToString gives it.
namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}
