/*
 * Passes predecessor texts to PredecessorParser.Parse and compares each result, flattened to "ID
 * type minutes sign", or "no link" when the text does not begin with a task ID.
 */
using PlannerToProjectAddIn;
using Xunit;

public class PredecessorParserTests
{
    [Fact]
    public void ParsesTaskTypeAndLag()
    {
        foreach (var (text, expected) in new[]
        {
            ("3", "3 FS 0 +"), ("2ss+1d", "2 SS 480 +"), ("4FF-2h", "4 FF 120 -"), ("5 SF + 30m", "5 SF 30 +"),
            ("2FS+1w", "2 FS 2400 +"), ("7-2", "7 FS 960 -"), ("FS+1d", "no link"),
        })
        {
            PredecessorLink link = PredecessorParser.Parse(text);
            Assert.Equal(expected, link.LinkExists ? $"{link.TaskID} {link.Verknuepfungsart} {link.DauerMinutes} {link.LagVorzeichen}" : "no link");
        }
    }
}
