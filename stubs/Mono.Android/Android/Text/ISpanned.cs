// Stand-in for Mono.Android's Android.Text.ISpanned: styled text (its ToString is the plain text).
namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }
}
