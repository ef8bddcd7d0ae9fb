/*
 * Walks all of the game's shipped data for English, Polish and Korean in a single test. It first
 * loads every room scene to gather the ids of its findable objects. It then builds the list of
 * locale keys the code reads and checks that each language's locale file declares them all.
 * Finally it loads every listed case, and for each step that names a dialog, suspect or item it
 * builds that dialog and checks that images, icons and emotes resolve. The rooms come first
 * because the item_name_ keys are made from the objects those scenes contain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MIVEFEN.F260.Dialog;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Holds the one data-wide test, run inside Isolated.Run because it loads scenes and changes
    /// the language.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Every case of every language loads, each dialog its steps, items and suspects name
        /// builds with its characters' icons and emotes, every image the data leads to loads, and
        /// each locale holds every key the code reads.
        /// </summary>
        [Fact]
        public void EveryCaseDialogKeyAndImageOfEveryLanguageLoads()
        {
            Isolated.Run(() =>
            {
                // Boots at the in-between loader scene with empty in-memory prefs and random seed
                // 1.
                Play.Boot("InBetweenLoader");
                var objects = new HashSet<string>();
                foreach (var room in LocationList.location_to_top_location.Keys)
                {
                    // Each room is loaded and one frame is run, so its HOItemView objects exist
                    // before they are searched for.
                    UnityEngine.SceneManagement.SceneManager.LoadScene(room);
                    Host.Frame(0f);
                    objects.UnionWith(UnityEngine.Object.FindObjectsOfType<HOItemView>().Select(v => v.objectId));
                    Assert.NotNull(Resources.Load<Sprite>("Locations/preview/" + room));
                }
                // The fixed keys are ones the code reads by name. The rest are built from room
                // ids, the top-location and achievement enum names, and the object ids gathered
                // above.
                var keys = new[] { "privacy_policy_url", "ending_chapter_home", "ending_chapter_school", "ending_chapter_park",
                    "action_hidden_objects", "action_investigate", "action_investigate_result", "action_interrogate",
                    "action_indicate_culprit", "app_name", "notif_content", "buy_more", "use", "fmt_points_to_next_star",
                    "topbar_level_formatstring", "topbar_energy_formatstring", "topbar_money_formatstring", "topbar_stars_formatstring" }
                    .Concat(LocationList.locations.Keys.Select(r => "location_name_" + r))
                    .Concat(Enum.GetNames(typeof(ETopLocation)).Select(t => "top_location_" + t))
                    .Concat(Enum.GetNames(typeof(Achievement.Type)).Select(t => "ac_descr_" + t))
                    .Concat(objects.Select(o => "item_name_" + o)).ToList();
                // Skins 0 through 20 inclusive, 21 in all. Each needs a key by name, a key by
                // number and a sprite.
                for (int id = 0; id <= 20; id++)
                {
                    var skin = Player.GetSkinManager().GetSkin(id);
                    keys.Add("skin_name_" + skin.name);
                    keys.Add("skin_name_" + id);
                    Assert.NotNull(skin.sprite);
                }

                foreach (var lang in new[] { "en", "pl", "ko" })
                {
                    PlayerPrefs.SetString("player_name", "x");
                    Settings.language = lang;
                    var doc = new XmlDocument();
                    doc.LoadXml(Resources.Load<TextAsset>("Locale/" + lang).text);
                    // The locale is an XML resources element whose child elements carry the keys
                    // in their name attribute.
                    var names = doc["resources"].ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("name")).ToHashSet();
                    // Asserting that the missing keys are empty makes a failure list exactly which
                    // keys the locale lacks.
                    Assert.Empty(keys.Where(k => !names.Contains(k)));

                    // Case ids are the first tab column of each non-empty line that does not start
                    // with #.
                    var cases = Resources.Load<TextAsset>("Scenario/scenario_list_" + lang).text.Split('\n')
                        .Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split('\t')[0]).ToList();
                    // Every language must list the same first two cases, in this order.
                    Assert.Equal(new[] { "sc_01_TM", "sc_02_DS" }, cases.Take(2));
                    foreach (var scenario in cases)
                    {
                        // Loading through the controller checks that it accepts the case; the
                        // steps are then parsed here again so each one can be inspected.
                        ScenarioController.Load(scenario);
                        var steps = Resources.Load<TextAsset>("Scenario/" + scenario).text.Split('\n')
                            .Where(l => l.Length > 0 && l[0] != '#').Select(l => new SCAction(l)).ToList();
                        foreach (var step in steps)
                        {
                            var dialogs = new List<string>();
                            if (step.type == SCAction.Type.Dialog) dialogs.Add(step.param1);
                            if (step.type == SCAction.Type.AddCharacter)
                            {
                                // An add_character step carries a whole serialized suspect record
                                // in param1, so it parses as one.
                                var ch = SCCharacter.Deserialize(step.param1);
                                dialogs.Add(ch.interrogateDialogId);
                                Assert.NotNull(SCCharacterList.GetImageFor(ch));
                            }
                            if (step.type == SCAction.Type.AddItem)
                            {
                                // An add_item step names the item by id; the two numbers passed
                                // are 0 because cost and time do not matter here.
                                var item = SCItemBuilder.BuildFor(step.param1, 0, 0);
                                dialogs.Add(item.dialogId);
                                Assert.NotNull(SCItemBuilder.GetImageFor(item));
                            }
                            foreach (var id in dialogs)
                            {
                                var dialog = DialogStarter.Create(id);
                                Assert.NotEmpty(dialog.GetLines());
                                foreach (var line in dialog.GetLines())
                                {
                                    // Every line's character id must be declared among the same
                                    // dialog's characters. That character must have an icon and
                                    // the emote the line asks for.
                                    var who = dialog.GetCharacters()[line.character_id];
                                    Assert.NotNull(who.GetIcon());
                                    Assert.NotNull(who.GetEmote(line.character_emote));
                                }
                            }
                        }
                        Assert.Contains(steps, s => s.type == SCAction.Type.ShowMoral);
                        // Beyond containing a moral step, every case must end with one.
                        Assert.Equal(SCAction.Type.ShowMoral, steps.Last().type);
                    }
                }
            });
        }
    }
}
