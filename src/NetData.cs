/*
 * Wraps the Playtomic leaderboard service: it fetches the top-100 table, submits a score and
 * reports its rank, and attaches a comment to a saved score. Each public call builds a small
 * request object that holds the callback and sends one Playtomic request. The reply is mapped into
 * plain values plus a Response carrying the success flag and error message. The component lives on
 * a hidden persistent object made by Init, and Instance is null before Init and after Release.
 * Scores go to the "highscores" table, with custom fields rolename, phone and comment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PreviewLabs;

public class NetData : MonoBehaviour {
        private static NetData instance;

        public static NetData Instance {
                get {
                        return instance;
                }
        }

        public class Response {
                public readonly bool success;
                public readonly string errorMessage;
                /// <summary>
                /// The parameterless form means success with an empty message, and the string form
                /// means failure with that message.
                /// </summary>
                public Response () : this (true, string.Empty) { }
                public Response (string error) : this (false, error) { }
                public Response (bool success, string errorMessage) {
                        this.success = success;
                        this.errorMessage = errorMessage;
                }
        }

        /// <summary>
        /// Called by Main.Init, whose inited flag keeps it to one call per run.
        /// </summary>
        public static void Init () {
                GameObject go = new GameObject ("NetData");
                DontDestroyOnLoad (go);
                go.hideFlags = HideFlags.HideAndDontSave;
                instance = go.AddComponent <NetData> ();
                instance.OnInit ();
        }

        /// <summary>
        /// Clears the static reference only; the hidden GameObject is not destroyed here.
        /// </summary>
        public static void Release () {
                if (instance != null) {
                        instance.OnRelease ();
                }
                instance = null;
        }

        public static void ClearFakeRankList () {}

        void OnInit () {
                Playtomic.Initialize ("YOUR_PLAYTOMIC_PUBLIC_KEY", "YOUR_PLAYTOMIC_PRIVATE_KEY", "http://203.0.113.10:3000/");
        }

        void OnRelease () {}

        class RankListRequest {
                private Action<List<UIRankList.Entry>, int, Response> callback;

                public RankListRequest (Action<List<UIRankList.Entry>, int, Response> callback) {
                        this.callback = callback;
                }

                public void Do () {
                        // Requests the first page of up to 100 scores, highest first, with caching
                        // turned off.
                        PLeaderboardOptions options = new PLeaderboardOptions () {
                                {"table", "highscores"},
                                {"page", 1},
                                {"perpage", 100},
                                {"highest", true},
                                {"cache", false}
                        };
                        Playtomic.Leaderboards.List (options, OnComplete);
                }

                void OnComplete (List<PlayerScore> scores, int count, PResponse response) {
                        if (response.success) {
                                string playerId = GameData.Instance.playerId;
                                // -1 means the player is not on the returned page.
                                int myRank = -1;

                                // count is only a capacity hint; the entries come from scores.
                                List<UIRankList.Entry> result = new List<UIRankList.Entry> (count);
                                for (int i=0;i<scores.Count;i++) {
                                        // The player is matched by the playerId saved as
                                        // playername; if several entries match, the last one's
                                        // rank is kept.
                                        if (scores[i].playername == playerId) {
                                                myRank = (int)scores[i].rank;
                                        }
                                        result.Add (ScoreToEntry (scores[i]));
                                }
                                callback (result, myRank, new Response ());

                        } else {
                                callback (null, -1, new Response (response.errormessage));
                        }
                }

                UIRankList.Entry ScoreToEntry (PlayerScore score) {
                        // A missing comment becomes empty, while rolename is read directly.
                        string comment =  score.fields.ContainsKey ("comment") ? (string)score.fields["comment"] : string.Empty;
                        return new UIRankList.Entry ((int)score.rank, (string)score.fields["rolename"], (int)score.points, comment);
                }
        }

        /// <summary>
        /// The callback gets the entries, the player's rank or -1, and the status; on failure the
        /// list is null.
        /// </summary>
        public void GetRankList (Action<List<UIRankList.Entry>, int, Response> callback) {
                new RankListRequest (callback).Do ();
        }

        class RankRequest {
                private string playerId;
                private string roleName;
                private int score;
                private Action<int, string, Response> callback;

                public RankRequest (string roleName, int score, Action<int, string, Response> callback) {
                        this.playerId = GameData.Instance.playerId;
                        this.roleName = roleName;
                        this.score = score;
                        this.callback = callback;
                }

                public void Do () {
                        // Saves the score under playerId with the role name and phone as custom
                        // fields; perpage sets the size of the list returned with it.
                        PlayerScore score = new PlayerScore () {
                                playername = playerId,
                                points = this.score,
                                table = "highscores",
                                fields = new PDictionary (){{"phone", GameConfig.PhoneNumber}, {"rolename", roleName}},
                                perpage = 100
                        };
                        // Caching is turned off, as in the list request.
                        score["cache"] = false;

                        Playtomic.Leaderboards.SaveAndList (score, OnComplete);
                }

                void OnComplete (List<PlayerScore> scores, int count, PResponse response) {
                        if (response.success) {
                                foreach (var r in scores) {
                                        // The submitted entry is the score just saved, and its
                                        // scoreid is what SendComment needs. The rank is reported
                                        // only within the top 100: rank 57 gives 57, rank 230
                                        // gives -1.
                                        if (r.submitted) {
                                                int rank = -1;
                                                if (r.rank <= 100) {
                                                        rank = (int)r.rank;
                                                }
                                                callback (rank, r.scoreid, new Response ());
                                                return;
                                        }
                                }
                                // The save succeeded but the saved score is not in the returned
                                // list, so there is no rank and the id is empty.
                                callback (-1, string.Empty, new Response ());
                        } else {
                                callback (-1, string.Empty, new Response (response.errormessage));
                        }
                }
        }

        /// <summary>
        /// The callback gets the rank (-1 when it is outside the top 100 or not found), the score
        /// id, and the status.
        /// </summary>
        public void RequestRank (string roleName, int score, Action<int, string, Response> callback) {
                new RankRequest (roleName, score, callback).Do ();
        }

        class CommentRequest {
                private string scoreID;
                private string comment;
                private Action<Response> callback;

                public CommentRequest (string scoreID, string comment, Action<Response> callback) {
                        this.scoreID = scoreID;
                        this.comment = comment;
                        this.callback = callback;
                }

                public void Do () {
                        // Changes only the comment field of the score whose id came from
                        // RequestRank.
                        PlayerScoreModification m = new PlayerScoreModification () {scoreid=scoreID, fields=new PDictionary (){{"comment", comment}}};
                        Playtomic.Leaderboards.Update (m, OnComplete);
                }

                void OnComplete (PResponse response) {
                        if (response.success) {
                                callback (new Response ());
                        } else {
                                callback (new Response (response.errormessage));
                        }
                }
        }

        public void SendComment (string scoreID, string comment, Action<Response> callback) {
                new CommentRequest (scoreID, comment, callback).Do ();
        }
}
