/*
 * Drives each demo page through a started service, with a Page standing in for the browser. Each
 * test sends the event messages a browser would and checks the script statements that come back.
 * Events go out as e<key>:<type>, optionally followed by two coordinates. Answer supplies the
 * values that pages query back, such as collection lengths, field names or input text.
 */
using System;
using System.Text.RegularExpressions;
using WebService.Properties;
using Xunit;

namespace Tests
{
    // Each demo page through the service, with a Page answering in the browser's place.
    public class PageTests
    {
        [Fact]
        public void StartPageTypesTheTextAndDropsTheFirstLinePast14()
        {
            using (new Service())
            using (Page page = new Page("/"))
            {
                // Waits until the timer statement, so that each e0:tick below lines up with one
                // typing step from the start.
                page.Until("scot.timer(0,100)");
                string text = Resources.text, shown = "", before;
                // Each tick shows one more character followed by an underscore cursor: tick 0
                // shows only _, and tick 2 shows the first two characters and then _.
                for (int tick = 0; tick < 3; tick++)
                {
                    page.Send("e0:tick");
                    Assert.EndsWith("textContent=\"" + text.Substring(0, tick) + "_\"\n", page.Until("textContent"));
                }
                // Index where the second line starts, just past the first CRLF.
                int second = text.IndexOf("\r\n") + 2;
                // Ticks until the display no longer begins with the text's first character, that
                // is until the first line is dropped; before keeps the last display that still had
                // that line.
                do
                {
                    before = shown;
                    page.Send("e0:tick");
                    shown = page.Until("textContent");
                }
                while (shown.Contains("textContent=\"" + text[0]));
                // The last display that still held the first line had 15 CRLFs; the next tick
                // dropped the line.
                Assert.Equal(15, Regex.Matches(before, "\r\n").Count);
                Assert.Contains("textContent=\"" + text.Substring(second, 20), shown);
            }
        }

        [Fact]
        public void HelloFillsThePageAndEachMouseDownShiftsTheRows()
        {
            using (new Service())
            using (Page page = new Page("/Hello"))
            {
                // Length queries get 2, and every other query gets the Display text.
                page.Answer = query => query.EndsWith(".length") ? "2" : "- Display";
                string shown = page.Until("rows[4].cells[4].textContent=\"Row: 4 Col: 4\"");
                Assert.Contains("getElementById(\"Hello\").style.fontSize=\"90px\"", shown);
                Assert.Contains("scot.on(document.getElementById(\"Hello\"),0,\"mousedown\")", shown);
                // Display's text is read back and written with the length answer appended.
                Assert.Contains("getElementById(\"Display\").textContent=\"- Display2\"", shown);
                Assert.Equal(5, Regex.Matches(shown, "Select1\"\\)\\.options\\.add\\(new Option").Count);
                Assert.Contains("getElementById(\"form1\").appendChild(scot.n[1])", shown);
                Assert.Contains("createCaption().textContent=\"slsdfsdfsaffö\"", shown);
                // Each mousedown shifts the grid's labels by one row: cell [0][0] goes from Row: 0
                // to Row: 1, and then to Row: 2.
                page.Send("e0:mousedown:5:5");
                Assert.Contains("rows[0].cells[0].textContent=\"Row: 1 Col: 0\"", page.Until("rows[4].cells[4]"));
                page.Send("e0:mousedown:5:5");
                Assert.Contains("rows[0].cells[0].textContent=\"Row: 2 Col: 0\"", page.Until("rows[4].cells[4]"));
            }
        }

        [Fact]
        public void GraphicDrawsAndFollowsTheMouse()
        {
            using (new Service())
            using (Page page = new Page("/Graphic"))
            {
                string drawn = page.Until("mouseout\")");
                foreach (string part in new[] { "shadowBlur=20", "shadowColor=\"rgba(0,0,0,1)\"",
                    "fillStyle=\"rgba(255,0,0,1)\"", "fillRect(10,10,150,75)", "shadowBlur=0",
                    "strokeStyle=\"rgba(0,128,0,1)\"", "moveTo(100,200)", "lineTo(200,100)",
                    "arc(250,250,100,0,6.283", "font=\"30px Arial\"", "fillText(\"Graphic demo\",30,350)" })
                    Assert.Contains(part, drawn);
                page.Send("e0:mousemove:12:34");
                Assert.Contains("fillRect(500,300,100,70)\n", page.Until("strokeText(\"(12,34)\",500,350)"));
                page.Send("e0:mouseout:0:0");
                page.Until("fillRect(500,300,100,70)");
                page.Send("e0:mouseup:0:0");
                Assert.EndsWith("alert(\"Click()\")\n", page.Until("alert"));
            }
        }

        [Fact]
        public void DatabaseShowsPersonsAndItsButtonsMove()
        {
            string[] fields = { "number", "Name", "Surname", "street", "plz", "City", "Tel" };
            using (new Service())
            using (Page page = new Page("/Database"))
            {
                // Length queries get 7; every other query holds a one-digit index [d] and gets
                // that field name, so [3] is answered with street.
                page.Answer = query => query.EndsWith(".length") ? "7" :
                    fields[int.Parse(Regex.Match(query, @"\[(\d)\]").Groups[1].Value)];
                string shown = page.Until("rows[11].cells[3]");
                // Row 0 shows the field names from Answer, which is why cells[3] reads street
                // below.
                Assert.Equal(11, Regex.Matches(shown, "appendChild\\(document.createElement\\(\"tr\"\\)\\)").Count);
                Assert.Contains("(\"input\")[6].value=\"030 1234501\"", shown);
                Assert.Contains("rows[0].cells[3].textContent=\"street\"", shown);
                Assert.Contains("rows[11].cells[1].textContent=\"Karla\"", shown);
                // Sends a click on the button with this key, then returns everything up to the
                // refilled last cell.
                Func<int, string> click = key =>
                {
                    page.Send("e" + key + ":click:0:0");
                    return page.Until("rows[11].cells[3]");
                };
                Assert.Contains("[1].value=\"Anna\"", click(2)); // previous at the first
                Assert.Contains("[1].value=\"Bruno\"", click(3)); // next
                Assert.Contains("[1].value=\"Noah\"", click(4)); // next page
                shown = click(5); // last
                Assert.Contains("[1].value=\"Uwe\"", shown);
                Assert.Contains("rows[11].cells[1].textContent=\"Uwe\"", shown);
                Assert.Contains("[1].value=\"Hugo\"", click(1)); // previous page
                Assert.Contains("[1].value=\"Anna\"", click(0)); // first
            }
        }

        [Fact]
        public void GameShowsTheTargetToAllAndScoresTheFirstClick()
        {
            using (new Service())
            using (Page first = new Page("/Game"))
            using (Page second = new Page("/Game"))
            {
                // Both pages must finish setting up with a Guest name before the target is shown
                // to them.
                first.Until("getElementById(\"name\").value=\"Guest");
                second.Until("getElementById(\"name\").value=\"Guest");
                // The left and top statements seen by the first page must appear verbatim for the
                // second page, so both see the target in the same place.
                string place = Regex.Match(first.Until("\"visible\""), "left=.*\n.*top=.*\n").Value;
                Assert.Contains(place, second.Until("\"visible\""));
                // A click by the first page hides the target for the second page and updates the
                // score it shows, still under a Guest name.
                first.Send("e0:click:1:1");
                Assert.Contains("visibility=\"hidden\"", second.Until("getElementById(\"score\").value=\"Guest"));
                // Answering every query with Alice and sending a change on element 1 renames the
                // first player, so that player's next score line starts with Alice.
                first.Answer = query => "Alice";
                first.Send("e1:change");
                first.Until("\"visible\"");
                first.Send("e0:click:1:1");
                Assert.Contains("score\").value=\"Alice ", first.Until("score\").value=\"Alice "));
            }
        }

        [Fact]
        public void AdminListsProcessesAndDropsRowsThatAreNoMore()
        {
            using (new Service())
            using (Page page = new Page("/Admin"))
            {
                // With every query answered 1, the last row built must have a numeric cell 0, a
                // non-empty cell 1, a number or **** in cell 2 and a number in cell 3.
                page.Answer = query => "1";
                Assert.Matches("appendChild\\(document.createElement\\(\"td\"\\)\\)\n(.*cells\\[0\\].textContent=\"\\d+\"\n)" +
                    ".*cells\\[1\\].textContent=\".+\"\n.*cells\\[2\\].textContent=\"([\\d.]+|\\*\\*\\*\\*)\"\n" +
                    ".*cells\\[3\\].textContent=\"\\d+\"\n$", page.Until("rows[1].cells[3]"));
                // Answering 1000 before the next tick is what leads the page to remove the grid's
                // last child.
                page.Answer = query => "1000";
                page.Send("e0:tick");
                Assert.Contains("getElementById(\"datagrid\").removeChild(document.getElementById(\"datagrid\").lastChild)",
                    page.Until("removeChild"));
            }
        }

        [Fact]
        public void SourceShowsTheHtmlAndCodeOfAPage()
        {
            using (new Service())
            {
                // Element 1 switches the text box to the page's code, element 2 switches it back
                // to the HTML, and element 0 leaves for the page itself.
                using (Page page = new Page("/Source?file=Game"))
                {
                    Assert.Contains("<title>Game</title>", page.Until("getElementById(\"text\").value="));
                    page.Send("e1:click:0:0");
                    Assert.Contains("public class Game : Scot.Document", page.Until(".value="));
                    page.Send("e2:click:0:0");
                    Assert.Contains("<title>Game</title>", page.Until(".value="));
                    page.Send("e0:click:0:0");
                    Assert.EndsWith("location.replace(\"Game.htm\")\n", page.Until("location"));
                }
                using (Page page = new Page("/Source?file=Hello"))
                {
                    // The HTML arrives as a script string literal, so its quotes are escaped.
                    Assert.Contains("<h1 id=\\\"Hello\\\">", page.Until(".value="));
                    page.Send("e1:click:0:0");
                    Assert.Contains("internal class First : Document", page.Until(".value="));
                }
                // An unknown file sets the text box value to null.
                using (Page page = new Page("/Source?file=Nothing"))
                    Assert.EndsWith("getElementById(\"text\").value=null\n", page.Until(".value="));
            }
        }
    }
}
