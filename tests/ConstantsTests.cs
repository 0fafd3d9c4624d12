/*
 * Checks the three input patterns against sample strings: each case gives a pattern, an input and
 * whether it must be accepted, so any change to a pattern that flips one sample fails here.
 */
using System.Text.RegularExpressions;
using GUIElements;
using Xunit;

public class ConstantsTests
{
    [Theory]
    [InlineData(Constants.TEXT_REGEX, "My photo-1.jpg", true)]
    [InlineData(Constants.TEXT_REGEX, "a/b", false)]
    [InlineData(Constants.TEXT_REGEX, "", false)]
    [InlineData(Constants.COMMENT_REGEX, "Nice one! 2+2=4?\nYes; a/b, c*d", true)]
    [InlineData(Constants.COMMENT_REGEX, "<b>", false)]
    [InlineData(Constants.EMAIL_REGEX, "ann.lee@mail.example.com", true)]
    [InlineData(Constants.EMAIL_REGEX, "ann@@example.com", false)]
    [InlineData(Constants.EMAIL_REGEX, "ann@x.com", false)]
    [InlineData(Constants.EMAIL_REGEX, "ann@example.museum", false)]
    public void PatternsAcceptOnlyTheirInput(string pattern, string input, bool accepted)
    {
        // IsMatch finds a match anywhere in the input unless the pattern itself is anchored.
        Assert.Equal(accepted, Regex.IsMatch(input, pattern));
    }
}
