/*
 * Checks the rules the game's text data must follow, by driving its parsers directly. It covers
 * tab-separated dialog and character lines, the default dialog parser's sections, and case step
 * lines with their optional and shifted columns. It also covers loading a case and resuming it
 * from its saved step, and the pipe-separated item and suspect records. Each test body goes
 * through Isolated.Run, so loaded cases, prefs and achievements start empty. The restart test
 * instead hands Saved.Restart two bodies, and both point PlayerPrefs at the same Saved.File path:
 * the first writes, the second reads back.
 */
using System;
using System.IO;
using System.Linq;
using MIVEFEN.F260.Dialog;
using MIVEFEN.F260.Exceptions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataRuleTests
    {
        // ---- dialog files ----

        [Fact]
        public void DialogLinesNeedASideOfLOrRAndAllSixColumns()
        {
            Isolated.Run(() =>
            {
                // A dialog line has six tab-separated columns, and the fourth is the side. An
                // escaped \n in the message becomes a real newline, so One\nTwo reads back as two
                // lines.
                var right = new DialogLine("7\tdet\tneutral\tR\tDetective\tOne\\nTwo");
                Assert.Equal(DialogLine.Side.Right, right.character_side);
                Assert.Equal("One\nTwo", right.message);
                Assert.Equal(DialogLine.Side.Left, new DialogLine("8\tdet\tneutral\tL\tDetective\tHi").character_side);

                // Side matching is exact and case-sensitive: a lowercase l and the word Left are
                // both rejected.
                Assert.Throws<ParsingException>(() => new DialogLine("7\tdet\tneutral\tl\tDetective\tHi"));
                Assert.Throws<ParsingException>(() => new DialogLine("7\tdet\tneutral\tLeft\tDetective\tHi"));
                // A line holding five of the six columns fails, and its error message must contain
                // 5.
                var missing = Assert.Throws<ParsingException>(() => new DialogLine("7\tdet\tneutral\tL\tDetective"));
                Assert.Contains("5", missing.Message);
                Assert.Throws<ParsingException>(() => new DialogLine("7\tdet\tneutral"));
                // A character line with only three columns is rejected too; the parser test below
                // feeds a valid one with four.
                Assert.Throws<ParsingException>(() => new Character("det\tdetective\tDetective"));
            });
        }

        [Fact]
        public void TheDefaultParserTakesOnlyCharactersAndLinesSectionsInAnyCase()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                var parser = new DefaultDialogParser();
                // Section names match regardless of case, so Characters and LINES are both
                // accepted, while any other name, such as items, is not.
                Assert.True(parser.SupportsSection("Characters"));
                Assert.True(parser.SupportsSection("LINES"));
                Assert.False(parser.SupportsSection("items"));

                var dialog = new Dialog();
                // ParserSettings carries the target dialog, the column separator and the current
                // section from one ParseLine call to the next. Here ';' stands in for the tab, and
                // the same column rules apply.
                var settings = new ParserSettings { dialog = dialog, currentSeparator = ';', currentSection = "CHARACTERS" };
                // In the characters section a line becomes a character keyed by its first column,
                // det, with its third column as the name read back below.
                Assert.True(parser.ParseLine<DialogLine>(settings, "det;detective;Detective;That's you"));
                // Changing currentSection between calls switches what kind of record the next line
                // becomes.
                settings.currentSection = "Lines";
                Assert.True(parser.ParseLine<DialogLine>(settings, "1;det;neutral;L;Detective;Hello"));
                settings.currentSection = "items";
                // Under an unsupported section ParseLine returns false and adds nothing, which the
                // single-line check below confirms.
                Assert.False(parser.ParseLine<DialogLine>(settings, "feather"));
                Assert.Equal("Detective", dialog.GetCharacters()["det"].name);
                Assert.Equal("Hello", Assert.Single(dialog.GetLines()).message);

                // A bad line in a dialog file stops the parse with the line's parsing error.
                settings.currentSection = "lines";
                // Side X is neither L nor R, so this line must fail.
                var e = Record.Exception(() => parser.ParseLine<DialogLine>(settings, "2;det;neutral;X;Detective;Hi"));
                // The error may surface as the ParsingException itself or wrapped as the inner
                // exception, so both shapes are accepted.
                Assert.IsType<ParsingException>(e as ParsingException ?? e?.InnerException);
                // The failed line leaves the dialog with its one earlier line.
                Assert.Single(dialog.GetLines());
            });
        }

        // ---- case files ----

        [Fact]
        public void StepLinesReadTheirOptionalAndShiftedColumns()
        {
            Isolated.Run(() =>
            {
                // An add_item step with three columns gets param3 "0" when the fourth is absent,
                // so a missing time reads as zero rather than null.
                var item = new SCAction("add_item\tfeather\t0");
                Assert.Equal((SCAction.Type.AddItem, "feather", "0", "0"), (item.type, item.param1, item.param2, item.param3));
                var timed = new SCAction("add_item\ttorn_photo\t2\t10");
                Assert.Equal(("2", "10"), (timed.param2, timed.param3));
                // An interrogate step without a fourth column leaves param3 null instead, unlike
                // add_item; a fourth column, as in the next line, is taken as given.
                var ask = new SCAction("interrogate\tleo\t0");
                Assert.Equal((SCAction.Type.Interrogate, "leo", "0", null), (ask.type, ask.param1, ask.param2, ask.param3));
                Assert.Equal("x", new SCAction("interrogate\tleo\t0\tx").param3);
                // puzzle_minigame puts its second column into param3 and leaves param2 null.
                var puzzle = new SCAction("puzzle_minigame\tPuzzle_01\ttorn_photo");
                Assert.Equal((SCAction.Type.PuzzleMinigame, "Puzzle_01", null, "torn_photo"), (puzzle.type, puzzle.param1, puzzle.param2, puzzle.param3));
                // find_minigame keeps all three columns in order, and its comma list stays one
                // unsplit string.
                var find = new SCAction("find_minigame\tminigame_bg_02\tcrumbs,pencil\tname_sticker");
                Assert.Equal((SCAction.Type.FindMinigame, "minigame_bg_02", "crumbs,pencil", "name_sticker"), (find.type, find.param1, find.param2, find.param3));
            });
        }

        [Fact]
        public void StepLinesWithTooFewColumnsOrAnUnknownKeywordAreRejected()
        {
            Isolated.Run(() =>
            {
                // Each line lacks a column its keyword reads, and that surfaces as
                // IndexOutOfRangeException rather than a parsing error; a bare dialog keyword has
                // no id at all.
                Assert.Throws<IndexOutOfRangeException>(() => new SCAction("hidden_objects\tpokoj_krzysia"));
                Assert.Throws<IndexOutOfRangeException>(() => new SCAction("clean_minigame\tminigame_bg_01\tdirt_01"));
                Assert.Throws<IndexOutOfRangeException>(() => new SCAction("indicate_culprit\tkrzys"));
                Assert.Throws<IndexOutOfRangeException>(() => new SCAction("dialog"));
                // Keywords match exactly and case-sensitively, so a capital Dialog and the plural
                // add_items both throw. Assert.Throws demands the plain Exception type itself, not
                // a subclass.
                Assert.Throws<Exception>(() => new SCAction("Dialog\tsc01_intro"));
                Assert.Throws<Exception>(() => new SCAction("add_items\tfeather\t0"));
            });
        }

        [Fact]
        public void ACaseLoadsItsStepsWithoutCommentsAndResumesAtTheSavedStep()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                // Counts the case's steps as non-blank lines whose first non-space character is
                // not #, which is how the loader is expected to count them.
                var file = File.ReadAllLines(Path.Combine(Resources.Root, "Scenario", "sc_01_TM.txt"));
                int steps = file.Count(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#"));
                // A fresh load starts at step 0, the intro dialog.
                ScenarioController.Load("sc_01_TM");
                Assert.Equal((SCAction.Type.Dialog, "sc01_intro"), (ScenarioController.GetCurrentAction().type, ScenarioController.GetCurrentAction().param1));
                // Progress(false) advances one step and keeps it, so the reload below resumes at
                // step 1 instead of starting over.
                ScenarioController.Progress(false);
                ScenarioController.Load("sc_01_TM");
                Assert.Equal(SCAction.Type.AddCharacter, ScenarioController.GetCurrentAction().type);
                // Progress is the step index over the step count, checked to five decimals; with
                // ten steps, step 1 would give 0.1.
                Assert.Equal(1f / steps, ScenarioController.GetProgress(), 5);
                ScenarioController.Load("sc_02_DS");                    // progress is kept per case
                Assert.Equal(0f, ScenarioController.GetProgress());

                // CRLF endings and a blank line; a last step that moves on by itself saves the end.
                var crlf = Path.Combine(Resources.Root, "Scenario", "crlf_case.txt");
                // Written into the resource folder so Load finds it by name, then deleted in the
                // finally even when an assertion fails. The \r\n endings and the empty middle line
                // test the line splitting.
                File.WriteAllText(crlf, "add_item\tteddy_button\t1\t0\r\n\r\nadd_item\tblanket_thread\t1\t10\r\n");
                try
                {
                    ScenarioController.Load("crlf_case");
                    // After Step the saved progress must be 2, the number of real steps, so the
                    // empty line between them is not counted as a step.
                    ScenarioController.Step();
                    Assert.Equal(2, PlayerPrefs.GetInt("scenario.crlf_case.progress"));
                }
                finally { File.Delete(crlf); }
            });
        }

        [Fact]
        public void AFinishedRoomMovesTheCaseOnOnlyWhenTheStepWaitsForThatRoom()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                ScenarioController.Load("sc_01_TM");
                ScenarioController.GameFinished("pokoj_krzysia");       // step 0 is a dialog
                Assert.Equal(SCAction.Type.Dialog, ScenarioController.GetCurrentAction().type);
                // Three Progress calls move from step 0 to step 3, the case's first hidden-objects
                // step.
                for (int i = 0; i < 3; i++) ScenarioController.Progress(false);
                Assert.Equal(SCAction.Type.HiddenObjects, ScenarioController.GetCurrentAction().type);
                // Finishing a room other than the one the step names leaves the step where it is.
                ScenarioController.GameFinished("poddasze");
                Assert.Equal(SCAction.Type.HiddenObjects, ScenarioController.GetCurrentAction().type);
                // Finishing the named room advances to the following add_item step.
                ScenarioController.GameFinished("pokoj_krzysia");
                Assert.Equal(("teddy_button", SCAction.Type.AddItem), (ScenarioController.GetCurrentAction().param1, ScenarioController.GetCurrentAction().type));
            });
        }

        // ---- save formats ----

        [Fact]
        public void ItemAndSuspectRecordsRoundTripEveryField()
        {
            Isolated.Run(() =>
            {
                Console.SetError(TextWriter.Null);
                // The second item uses false and zeros, so values that look like defaults must
                // survive too.
                foreach (var item in new[] { new SCItem("teddy_button", "Teddy's button", "item_teddy_button", true, 3, 10),
                                             new SCItem("feather", "Feather", "item_feather", false, 0, 0) })
                {
                    // Serialize and Deserialize must be exact inverses over all six fields.
                    var back = SCItemBuilder.Deserialize(SCItemBuilder.Serialize(item));
                    Assert.Equal((item.id, item.name, item.dialogId, item.alreadyExamined, item.cost, item.investigateTime),
                                 (back.id, back.name, back.dialogId, back.alreadyExamined, back.cost, back.investigateTime));
                }
                // A four-field record is still read: 1 reads as true, and the absent cost and time
                // fall back to 0.
                var old = SCItemBuilder.Deserialize("feather|Feather|item_feather|1");   // cost and time optional
                Assert.Equal((true, 0, 0), (old.alreadyExamined, old.cost, old.investigateTime));

                // The two suspects set each flag opposite ways, so every boolean is checked both
                // true and false.
                foreach (var ch in new[] { new SCCharacter("kra", "Kra", "sc03_kra", true, true, 4, true, "kra"),
                                           new SCCharacter("leo", "Leo", "sc03_leo", false, false, 0, false, "leo") })
                {
                    var back = SCCharacter.Deserialize(SCCharacter.Serialize(ch));
                    Assert.Equal((ch.id, ch.name, ch.interrogateDialogId, ch.isCulprit, ch.interrogated, ch.cost, ch.wronglyAccused, ch.imagePath),
                                 (back.id, back.name, back.interrogateDialogId, back.isCulprit, back.interrogated, back.cost, back.wronglyAccused, back.imagePath));
                }
                // The field order is id, name, interrogate dialog, culprit, interrogated, cost,
                // wrongly accused and image, with 1 and 0 for the booleans.
                var read = SCCharacter.Deserialize("a|b|c|1|0|5|0|img");
                Assert.Equal((true, false, 5, false, "img"), (read.isCulprit, read.interrogated, read.cost, read.wronglyAccused, read.imagePath));
                // The image field is required: seven fields throw IndexOutOfRangeException rather
                // than defaulting.
                Assert.Throws<IndexOutOfRangeException>(() => SCCharacter.Deserialize("a|b|c|1|0|5|0"));
            });
        }

        [Fact]
        public void FoundItemsSuspectsAndAchievementsSurviveARestart()
        {
            Saved.Restart("progress", () =>
            {
                Console.SetError(TextWriter.Null);
                PlayerPrefs.FilePath = Saved.File("progress");
                // Items are kept per case and in the order added, which the read-back checks by
                // comparing the id sequence.
                ScenarioItemsManager.Add("sc_03_LO", new SCItem("feather", "Feather", "item_feather", true, 0, 0));
                ScenarioItemsManager.Add("sc_03_LO", new SCItem("torn_photo", "Torn photo", "item_torn_photo", false, 2, 10));
                SCCharacterList.Add("sc_03_LO", new SCCharacter("kra", "Kra", "sc03_kra", true, true, 3, false, "kra"));
                // A suspect stored under another case id checks that records are kept apart per
                // case.
                SCCharacterList.Add("sc_01_TM", new SCCharacter("burek", "Burek", "sc01_burek", false, false, 0, true, "burek"));
                // SetCost returns the changed character, and AddOrSetCost must store it over the
                // existing one, so the reloaded cost is 4.
                SCCharacterList.AddOrSetCost("sc_01_TM", SCCharacterList.GetCharacter("sc_01_TM", "burek").SetCost(4));
                // Worked numbers: FoundItems advanced by 30 and claimed reads back as tier 2 at 5.
                // EarnedStars at 60 becomes tier 2 at 35 once claimed after the restart. Each
                // claim here takes 25 off the count.
                Achievements.TryAdvance(Achievement.Type.FoundItems, 30);
                Achievements.TryClaim(Achievement.Type.FoundItems);
                Achievements.TryAdvance(Achievement.Type.EarnedStars, 60);
                // Writes the prefs to the file before the first body ends, so the second body has
                // something to read.
                PlayerPrefs.Save();
            }, () =>
            {
                Console.SetError(TextWriter.Null);
                PlayerPrefs.FilePath = Saved.File("progress");
                var items = ScenarioItemsManager.GetScenarioItems("sc_03_LO");
                Assert.Equal(new[] { "feather", "torn_photo" }, items.Select(i => i.id));
                Assert.Equal((true, false), (items[0].alreadyExamined, items[1].alreadyExamined));
                Assert.Equal((2, 10), (items[1].cost, items[1].investigateTime));
                var kra = SCCharacterList.GetCharacter("sc_03_LO", "kra");
                Assert.Equal(("Kra", true, true, 3), (kra.name, kra.isCulprit, kra.interrogated, kra.cost));
                var burek = SCCharacterList.GetCharacter("sc_01_TM", "burek");
                Assert.Equal((true, 4), (burek.wronglyAccused, burek.cost));

                var found = Achievements.GetCurrentAchievement(Achievement.Type.FoundItems);
                Assert.Equal((2, 5), (found.tier, found.currentValue));      // tier 1 stays claimed
                var stars = Achievements.GetCurrentAchievement(Achievement.Type.EarnedStars);
                Assert.Equal((1, true, false), (stars.tier, stars.isCompleted(), stars.isClaimed()));
                // Only EarnedStars is completed and unclaimed, since FoundItems sits at 5 in its
                // second tier, so the count is 1.
                Assert.Equal(1, Achievements.CountCompleted());
                Achievements.TryClaim(Achievement.Type.EarnedStars);
                Assert.Equal((2, 35), (Achievements.GetCurrentAchievement(Achievement.Type.EarnedStars).tier,
                                       Achievements.GetCurrentAchievement(Achievement.Type.EarnedStars).currentValue));
            });
        }
    }
}
