public class FPLAndroidMoviePlayer : MIVIRO.GenericMoviePlayer
{
}
