/*
 * Editor root. On Awake it caches every game sound clip in a static dictionary, which the event
 * modal reads and reloads. It then loads one XML config per faction and selects faction 3 in the
 * units panel. Each config comes from a copy under ./configs/<faction>/configs.xml, which is
 * created from the bundled resource when missing. Selecting a unit swaps the displayed model and
 * hands the unit's config node to the animation panel, and saving writes that faction's document
 * back to its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnitsEditor;
using UnityEngine;
using System.Xml;
using Object = UnityEngine.Object;

namespace UnitsEditor
{
    public class EditorController : MonoBehaviour
    {
        public UnitsPanelController _unitsPanel;
        public AnimationPanelController _animPanel;

        public Transform _unitSlot;

        private GameObject _unit;
        private Animator _unitAnimator;
        /// <summary>
        /// First is the file path and Second is the loaded document, for the faction of the
        /// selected unit.
        /// </summary>
        private Tuple<string, XmlDocument> _currentConfig;
        private Dictionary<Faction.Enum, Tuple<string, XmlDocument>> _configs = new Dictionary<Faction.Enum, Tuple<string, XmlDocument>>();
        private static Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

        public static AudioClip GetClip(string name)
        {
            if (_clips.ContainsKey(name))
            {
                return _clips[name];
            }

            return null;
        }

        public static List<string> GetClipNames()
        {
            return new List<string>(_clips.Keys);
        }

        public static void ReloadClip(string name)
        {
            // Only names already in the cache can be reloaded; other names are ignored.
            if (!_clips.ContainsKey(name))
            {
                return;
            }
            string filePath = Application.persistentDataPath + "/sounds/" + name;
            // The replacement is read from the user's sounds folder, not from Resources, so edited
            // files on disk can be picked up.
            _clips[name] = new WWW("file://" + filePath).GetAudioClip(false);
        }

        private void Awake()
        {
            LoadClips();
            LoadConfigs();
            // Runs after LoadConfigs, so the panel can list units from the stats provider.
            _unitsPanel.OnChangeFaction(3);
        }

        private void LoadClips()
        {
            // The sounds the game plays for animation events: UnitAdapter.OnPlaySound takes AudioSound names.
            foreach (AudioSound sound in Enum.GetValues(typeof(AudioSound)))
                if (sound != AudioSound.None) _clips[sound.ToString()] = Resources.Load<AudioClip>("sounds/" + sound);
        }

        private void LoadConfigs()
        {
            string configPath = System.IO.Path.GetFullPath(".") + "/configs/";
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }

			string cp = Application.dataPath + "/Resources/units/";

            // Faction values 2 through 5 are loaded; each one gets a folder, a config file and an
            // entry in _configs.
            for (int factionIndex = 2; factionIndex < 6; factionIndex++)
            {
                Faction.Enum faction = (Faction.Enum)factionIndex;
                XmlDocument doc = null;
                string factionPath = configPath + faction.ToString().ToLower();
                string configFile = factionPath + "/configs.xml";

                if (!Directory.Exists(factionPath))
                {
                    Directory.CreateDirectory(factionPath);
                }

                if (!File.Exists(configFile))
                {
                    // First run for this faction: the bundled config is copied to disk, and later
                    // edits go to that copy.
                    var node = XmlHelper.LoadXml("units/" + faction.ToString().ToLower() + "/configs");
                    doc = node.OwnerDocument;
                    doc.Save(configFile);
                }
                else
                {
                    var node = XmlHelper.LoadXmlFromFile(configFile);
                    doc = node.OwnerDocument;
                }

                _configs[faction] = new Tuple<string, XmlDocument>(configFile, doc);

                // The stats provider is filled from the same document, so the unit lists the panel
                // shows match the edited config.
                UnitStatsProvider.LoadUnitsFromDoc(new Faction(faction), doc);
            }
        }

        public void SelectUnit(Faction.Enum faction, string name)
        {
            if (_unit != null)
            {
                Destroy(_unit);
            }

            string unitPath = "units/" + faction.ToString().ToLower() + "/" + name + "Model";
            _unit = UnityHelper.CreatePrefab(unitPath, _unitSlot).gameObject;

            _currentConfig = _configs[faction];
            // A name is looked up first as a unit node, then as a hero node.
            XmlNode node = _currentConfig.Second.SelectSingleNode("/units/unit[@name='" + name + "']");
            if (node == null)
            {
                node = _currentConfig.Second.SelectSingleNode("/units/hero[@name='" + name + "']");
            }
            _animPanel.SelectUnit(_unit, node);
            _unitAnimator = _unit.GetComponent<Animator>();
        }

        public void SaveConfig()
        {
            // Requires a selected unit, because _currentConfig is only set in SelectUnit.
            _currentConfig.Second.Save(_currentConfig.First);
        }
    }
}
