/*
 * Builds a level-group GameObject from a text layout in which each line is a distance followed by
 * '|'-separated columns, one per road lane. Lines are read one at a time, '#' comments are cut
 * off, and each line is parsed into a Record. Every object name is then spawned through
 * SceneObjectFactory as a child of one new root, at x taken from its lane and z taken from the
 * line's distance. The lane-to-x mapping is supplied by IRoadTranslater; by default lane 1 sits at
 * x 0 and lanes are 2 units apart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class LevelGroupGenerator {
        private IRoadTranslater roadTranslater;

        public LevelGroupGenerator () : this (new SimpleRoadTranslater ()) {}

        public LevelGroupGenerator (IRoadTranslater roadTranslater) {
                this.roadTranslater = roadTranslater;
        }

        public GameObject GenerateFromFile (string path) {
                return GenerateFromString (File.ReadAllText (path));
        }

        public GameObject GenerateFromString (string content) {
                List<Record> records = new List<Record> ();
                using (StringReader reader = new StringReader (content)) {
                        // Blank and comment-only lines make ParseRecord return null and leave no
                        // record.
                        for (string line; (line = reader.ReadLine ()) != null;) {
                                Record r = ParseRecord (StripComment (line).Trim ());
                                if (r != null) {
                                        records.Add (r);
                                }
                        }
                }
                return Generate (records);
        }

        Record ParseRecord (string line) {
                if (string.IsNullOrEmpty (line)) { return null; }

                // Example: "12.5 | rock | | coin" gives distance 12.5 and refs (road 0, "rock")
                // and (road 2, "coin"); the empty column is skipped but still counts in the lane
                // numbering.
                string[] items = line.Split (new char[] {'|'});

                // InvariantCulture makes '.' the decimal separator whatever the device locale; a
                // first column that is not a number throws out of GenerateFromString.
                float distance = Convert.ToSingle (items[0].Trim (), CultureInfo.InvariantCulture);

                List<SceneObjectRef> refs = new List<SceneObjectRef> ();
                for (int i=1; i<items.Length; i++) {
                        var item = items[i].Trim ();
                        if (!string.IsNullOrEmpty (item)) {
                                refs.Add (new SceneObjectRef (i-1, item));
                        }
                }

                // A line with a distance but no object names yields no record.
                if (refs.Count == 0) { return null; }

                return new Record (distance, refs.ToArray ());
        }

        GameObject Generate (List<Record> records) {
                // The root sits at the origin with a default name, and the children's
                // localPosition carries the layout.
                GameObject go = new GameObject ();
                Transform trans = go.transform;

                foreach (var record in records) {
                        Create (trans, record);
                }

                return go;
        }

        void Create (Transform parent, Record record) {
                // Any failure while spawning or placing is rethrown as ArgumentException naming
                // the distance; objects already spawned for that line stay under the root.
                try {

                foreach (var r in record.refs) {
                        var go = SceneObjectFactory.Create (r.name, Vector3.zero, Quaternion.identity);
                        var trans = go.transform;

                        trans.parent = parent;
                        trans.localPosition = new Vector3 (GetXFromRoad (r.road), 0, record.distance);
                        trans.localRotation = Quaternion.identity;
                }

                } catch (Exception) {
                        throw new ArgumentException (string.Format (CultureInfo.InvariantCulture, "Invalid Argument at distance: {0}!", record.distance));
                }
        }

        float GetXFromRoad (int road) {
                return roadTranslater.ToX (road);
        }

        string StripComment (string line) {
                // Everything from the first '#' on is treated as a comment, so object names cannot
                // contain '#'.
                int index = line.IndexOf ('#');

                if (index == -1) { return line; }

                return line.Substring (0, index);
        }

        public class SimpleRoadTranslater : IRoadTranslater {
                int center;
                float interval;

                public SimpleRoadTranslater () : this (1, 2f) {}

                public SimpleRoadTranslater (int center, float interval) {
                        this.center = center;
                        this.interval = interval;
                }

                public float ToX (int road) {
                        // Example with the defaults (centre 1, interval 2): road 0 gives -2, road
                        // 1 gives 0, road 2 gives 2.
                        return interval * (road - center);
                }
        }

        class SceneObjectRef {
                /// <summary>
                /// 0-based column index counted after the distance column.
                /// </summary>
                public int road;
                public string name;

                public SceneObjectRef (int road, string name) {
                        this.road = road;
                        this.name = name;
                }
        }
        class Record {
                public float distance;
                public SceneObjectRef[] refs;

                public Record (float distance, SceneObjectRef[] refs) {
                        this.distance = distance;
                        this.refs = refs;
                }
        }

        public interface IRoadTranslater {
                float ToX (int road);
        }
}
