// Stands in for the festival's FringeService2020 web service: the same web methods over the invented data in
// festival2020.tsv, with users, sessions, wish lists, ratings, schedules and ignored performances kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using ElteVex.FringeSVC;

namespace FringeStub
{
    public class Venue { public string number, name, address, postcode, wheelchair, aircon; public double lat, lon; }
    public class Show { public int no; public string title, company, genre, venue, room, age_limit, warnings, website, status, description; public bool long_show; }
    public class Perf { public int no, show; public DateTime start, end; public double price; public string status = ""; }
    public class Item { public int no, show = -1, perf = -1; public DateTime from, to; public string text = "", postcode = "", status = "C"; public double lat = -999, lon = -999; }
    public class LongPart { public bool part_only; public string which_part, length_mins, starts_at; }
    public class User
    {
        public DBUser details; public string password; public bool facebook, opt_in; public int logons;
        public HashSet<int> wishlist = new HashSet<int>(), ignored = new HashSet<int>();
        public Dictionary<int, string> ratings = new Dictionary<int, string>();
        public Dictionary<int, LongPart> parts = new Dictionary<int, LongPart>();
        public Dictionary<int, int> scores = new Dictionary<int, int>();
        public List<Item> items = new List<Item>();
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class FringeService2020 : WebService
    {
        static CultureInfo inv = CultureInfo.InvariantCulture;
        static Dictionary<string, Venue> venues = new Dictionary<string, Venue>();
        static List<Show> shows = new List<Show>();
        static List<Perf> perfs = new List<Perf>();
        static Dictionary<string, double[]> postcodes = new Dictionary<string, double[]>();
        static List<User> users = new List<User>();
        static Dictionary<string, User> sessions = new Dictionary<string, User>();
        static List<string> logon_attempts = new List<string>();
        static User guest = new User { details = NewDetails(0, "", "") };
        static int next_item = 1;
        static Random random = new Random();

        static FringeService2020()
        {
            foreach (string line in File.ReadAllLines(Path.Combine(HttpRuntime.AppDomainAppPath, "festival2020.tsv")))
            {
                string[] f = line.Split('\t');
                if (f[0] == "V")
                {
                    venues[f[1]] = new Venue { number = f[1], name = f[2], address = f[3], postcode = f[4], lat = D(f[5]), lon = D(f[6]), wheelchair = f[7], aircon = f[8] };
                    postcodes[Key(f[4])] = new double[] { D(f[5]), D(f[6]) };
                }
                else if (f[0] == "S")
                    shows.Add(new Show { no = N(f[1]), title = f[2], company = f[3], genre = f[4], venue = f[5], room = f[6], age_limit = f[7], warnings = f[8], website = f[9], long_show = f[10] == "Y", status = f[11], description = f[12] });
                else if (f[0] == "P")
                {
                    TimeSpan time = TimeSpan.Parse(f[4], inv);
                    string[] cancelled = f.Length > 7 ? f[7].Split(',') : new string[0];
                    for (int day = N(f[2]); day <= N(f[3]); day++)
                    {
                        DateTime start = new DateTime(2020, 8, day).Add(time).AddDays(time.Hours < 6 ? 1 : 0);
                        perfs.Add(new Perf { no = 1001 + perfs.Count, show = N(f[1]), start = start, end = start.AddMinutes(N(f[5])), price = D(f[6]), status = cancelled.Contains(day.ToString()) ? "CANCELLED" : "" });
                    }
                }
                else if (f[0] == "C")
                    postcodes[Key(f[1])] = new double[] { D(f[2]), D(f[3]) };
                else if (f[0] == "U")
                    users.Add(new User { details = NewDetails(users.Count + 1, f[1], f[2]), password = f[3] });
            }
            perfs = perfs.OrderBy(p => p.start).ToList();
        }

        static double D(string s) { return double.Parse(s, inv); }
        static int N(string s) { int n; return int.TryParse((s ?? "").Trim(), out n) ? n : -1; }
        static string Key(string postcode) { return (postcode ?? "").Replace(" ", "").ToUpper(); }
        static User U(string token) { User u; sessions.TryGetValue(token ?? "", out u); return u; }
        // A token in the form this service issues that it no longer knows: the session has ended.
        static bool Ended(string token) { Guid g; return U(token) == null && Guid.TryParseExact(token ?? "", "N", out g); }
        static Show ShowOf(int no) { return shows.Find(s => s.no == no); }
        static Venue VenueOf(Show s) { return venues[s.venue]; }
        static string PerfStatus(User u, int perf) { return u.items.Exists(i => i.perf == perf && i.status == "C") ? "CONFIRMED" : u.ignored.Contains(perf) ? "IGNORED" : ""; }
        // A date without a time means the whole of that day, which ends at 06:00 the next morning.
        static DateTime EndOf(DateTime to) { return to.TimeOfDay == TimeSpan.Zero ? to.AddHours(30) : to; }

        static DBUser NewDetails(int no, string email, string name)
        {
            return new DBUser { usernumber = no, email = email, name = name, from = new DateTime(2020, 8, 7, 10, 0, 0), to = new DateTime(2020, 8, 31, 23, 59, 0), min_gap = 15, min_sleep = 8, speed = 3, max_shows_per_day = 4, max_budget = 200, no_people = 1, need_calculate = "Y", last_calculated = "", facebook_id = "" };
        }

        static double Rating(User u, int show)
        {
            string r; double d;
            return u.ratings.TryGetValue(show, out r) && double.TryParse(r, NumberStyles.Float, inv, out d) ? d : 0;
        }

        // The app's own rule (CalendarViewController.CalculateEdinburghTimeToWalkMins).
        static double WalkMins(double lat1, double lon1, double lat2, double lon2, double speed)
        {
            if (speed <= 0 || lat1 < -900 || lon1 < -900 || lat2 < -900 || lon2 < -900) return 0;
            return (Math.Abs(lat2 - lat1) * 69.18387440030354 + Math.Abs(lon2 - lon1) * 38.81901595870684) / (speed / 60.0);
        }

        static EdSearchResult Result(User u, Show s)
        {
            List<Perf> live = perfs.FindAll(p => p.show == s.no && p.status == "");
            return new EdSearchResult { autoinc = s.no.ToString(), title = s.title, artist = s.company, festival = "Fringe 2020", genre = s.genre, venue = VenueOf(s).name, wishlist = u.wishlist.Contains(s.no) ? "Y" : "N", rating = Rating(u, s.no), firstshow = live.Count > 0 ? live[0].start : new DateTime(), lastshow = live.Count > 0 ? live[live.Count - 1].start : new DateTime(), noshows = live.Count, status = s.status };
        }

        static Item NewItem(Perf p, string status)
        {
            Venue v = VenueOf(ShowOf(p.show));
            return new Item { show = p.show, perf = p.no, from = p.start, to = p.end, status = status, postcode = v.postcode, lat = v.lat, lon = v.lon };
        }

        static CalcScheduleItem Calc(User u, Item i)
        {
            Show s = ShowOf(i.show);
            Perf p = perfs.Find(x => x.no == i.perf);
            return new CalcScheduleItem { autoinc = i.no.ToString(), user_autoinc = u.details.usernumber.ToString(), date_from = i.from, date_to = i.to, show_autoinc = i.show.ToString(), free_text = s == null ? i.text : s.title, venue_name = s == null ? "" : VenueOf(s).name, postcode = i.postcode, lat = i.lat, lon = i.lon, status = i.status, performance_autoinc = i.perf.ToString(), price = p == null ? 0 : p.price, rating = Rating(u, i.show), two_for_one_discount = "N", friends_discount = "N", show_status = s == null ? "" : s.status, nearby_on_wishlist = "", is_performance_ignored = u.ignored.Contains(i.perf), is_performance_deleted = p != null && p.status != "" };
        }

        static void SetWish(User u, string show_autoinc, bool on)
        {
            if (on) u.wishlist.Add(N(show_autoinc)); else u.wishlist.Remove(N(show_autoinc));
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public string CheckLogon(string email, string password, out string name, out int usernumber, out string err, string app_version, string logon_type, out bool test_password, out bool first_time)
        {
            name = ""; usernumber = 0; test_password = false; first_time = false;
            User u = users.Find(x => x.details.email.Equals((email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (u == null) err = "This e-mail address is not registered.";
            else if (logon_type == "FACEBOOK" ? !u.facebook : u.facebook || u.password != password) err = "The e-mail address or password is not correct.";
            else err = "";
            if (err != "") return "";
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = u;
            name = u.details.name; usernumber = u.details.usernumber; first_time = u.logons++ == 0;
            return token;
        }

        [WebMethod]
        public int RegisterUser(string reg_key, string email, string name, string password1, string password2, out string err, string app_version, string logon_type)
        {
            bool facebook = logon_type == "FACEBOOK";
            email = (email ?? "").Trim(); name = (name ?? "").Trim();
            if (email == "") err = "Please enter your e-mail address.";
            else if (name == "") err = "Please enter your name.";
            else if (!facebook && (password1 ?? "") == "") err = "Please enter a password.";
            else if (!facebook && password1 != password2) err = "The passwords do not match.";
            else if (users.Exists(x => x.details.email.Equals(email, StringComparison.OrdinalIgnoreCase))) err = "This e-mail address is already registered.";
            else err = "";
            if (err != "") return 0;
            User u = new User { details = NewDetails(users.Count + 1, email, name), password = facebook ? "" : password1, facebook = facebook };
            users.Add(u);
            return u.details.usernumber;
        }

        [WebMethod]
        public void SaveOptIn(string token, bool opt_in)
        {
            User u = U(token);
            if (u != null) u.opt_in = opt_in;
        }

        [WebMethod]
        public void LogLogonAttempt(string email, string attempt_type, string app_version, string extra)
        {
            logon_attempts.Add(attempt_type + "\t" + email + "\t" + DateTime.Now.ToString("s"));
            if (attempt_type == "P") Console.WriteLine("password reset request recorded for " + email);
        }

        [WebMethod]
        public EdSearchResult[] GetSearchInfo(string token, string search_text, bool wishlist, string genre, bool browse)
        {
            User u = U(token) ?? guest;
            string text = (search_text ?? "").Trim().ToLower();
            List<Show> found = shows.FindAll(s =>
                browse ? s.status != "DELETED" && (text != "" ? s.title.ToLower().StartsWith(text) : s.genre.Equals(genre ?? "", StringComparison.OrdinalIgnoreCase))
                : wishlist ? u.wishlist.Contains(s.no)
                : s.status != "DELETED" && (s.title + "\n" + s.company + "\n" + s.description + "\n" + VenueOf(s).name).ToLower().Contains(text));
            return found.OrderBy(s => s.title).Select(s => Result(u, s)).ToArray();
        }

        [WebMethod]
        public EdSearchResult[] ReadWishlistNotOnCalendarFromDB(string token)
        {
            User u = U(token) ?? guest;
            return shows.FindAll(s => u.wishlist.Contains(s.no) && !u.items.Exists(i => i.show == s.no)).OrderBy(s => s.title).Select(s => Result(u, s)).ToArray();
        }

        [WebMethod]
        public int GetRandomShowNo(string token)
        {
            List<Show> live = shows.FindAll(s => s.status == "");
            return live[random.Next(live.Count)].no;
        }

        [WebMethod]
        public void GetShowDetailsV2(string token, string show_autoinc, ref string wishlist, ref string rating, ref string showname, ref string actors, ref string companyname, ref string genre, ref string description, ref string venuecode, ref string venuename, ref string venueaddress, ref string venuepostcode, ref string website, ref string showonsale, ref string warnings, ref string age_limit, ref string on_sale_from, ref string late_entry_allowed, ref string wheelchair_accessible, ref string re_entry_allowed, ref string min_age, ref string performance_room, ref string photo_reference, ref string air_conditioned, ref string image_url, ref string sgn, ref string latitude, ref string longitude, ref bool long_show, ref string whichpart, ref int length, ref string starttime)
        {
            User u = U(token) ?? guest;
            Show s = (Ended(token) ? null : ShowOf(N(show_autoinc))) ?? new Show { title = "", company = "", genre = "", description = "", room = "", age_limit = "", warnings = "", website = "", status = "" };
            Venue v = s.venue == null ? new Venue { number = "", name = "", address = "", postcode = "", wheelchair = "", aircon = "" } : VenueOf(s);
            LongPart lp;
            if (!u.parts.TryGetValue(s.no, out lp)) lp = new LongPart { which_part = "", length_mins = "", starts_at = "" };
            wishlist = u.wishlist.Contains(s.no) ? "Y" : "N";
            rating = u.ratings.ContainsKey(s.no) ? u.ratings[s.no] : "";
            showname = s.title; actors = ""; companyname = s.company; genre = s.genre; description = s.description;
            venuecode = v.number; venuename = v.name; venueaddress = v.address; venuepostcode = v.postcode;
            website = s.website; showonsale = s.venue != null && s.status == "" ? "Y" : "N"; warnings = s.warnings; age_limit = s.age_limit;
            on_sale_from = ""; late_entry_allowed = ""; wheelchair_accessible = v.wheelchair; re_entry_allowed = s.long_show ? "Y" : "";
            min_age = Regex.Match(s.age_limit, "[0-9]+").Value; performance_room = s.room; photo_reference = "";
            air_conditioned = v.aircon; sgn = "";
            image_url = s.venue == null ? "" : "http://" + HttpContext.Current.Request.Headers["Host"] + "/blank.png";
            latitude = s.venue == null ? "" : v.lat.ToString(inv); longitude = s.venue == null ? "" : v.lon.ToString(inv);
            long_show = s.long_show; whichpart = lp.part_only ? lp.which_part : ""; length = N(lp.length_mins); starttime = lp.starts_at;
        }

        [WebMethod]
        public void GetUserDetailsFromDB(string token, ref DBUser user)
        {
            user = (U(token) ?? guest).details;
        }

        [WebMethod]
        public EdPerformances[] GetPerformancesForShow(string token, string show_autoinc, DateTime date_from, DateTime date_to, bool include_cancelled, double lat, double lon)
        {
            User u = U(token) ?? guest;
            Show s = ShowOf(N(show_autoinc));
            if (s == null) return new EdPerformances[0];
            Venue v = VenueOf(s);
            return perfs.FindAll(p => p.show == s.no && p.start >= date_from && p.start <= EndOf(date_to) && (include_cancelled || p.status == ""))
                .Select(p => new EdPerformances { autoinc = p.no.ToString(), performance_autoinc = p.no, concession = "", concession_additional = "", concession_family = "", start = p.start.ToString("dd/MM/yyyy HH:mm:ss", inv), end = p.end.ToString("dd/MM/yyyy HH:mm:ss", inv), price = p.price.ToString("0.00", inv), title = s.title, lat = v.lat, lon = v.lon, status = PerfStatus(u, p.no) }).ToArray();
        }

        [WebMethod]
        public EdSearchResult[] GetCancelledWishlist(string token)
        {
            User u = U(token) ?? guest;
            return shows.FindAll(s => u.wishlist.Contains(s.no) && s.status != "").Select(s => Result(u, s)).ToArray();
        }

        [WebMethod]
        public CalcScheduleItem[] GetCancelledPerformances(string token)
        {
            User u = U(token) ?? guest;
            return u.items.FindAll(i => i.show > 0 && (ShowOf(i.show).status != "" || perfs.Exists(p => p.no == i.perf && p.status != ""))).Select(i => Calc(u, i)).ToArray();
        }

        [WebMethod]
        public void SetWishlist(string token, string show_autoinc, bool on)
        {
            User u = U(token);
            if (u != null) SetWish(u, show_autoinc, on);
        }

        [WebMethod]
        public void SetRatingBefore(string token, string show_autoinc, string rating)
        {
            User u = U(token);
            if (u == null) return;
            u.ratings[N(show_autoinc)] = (rating ?? "").Trim();
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public void SetLongShowDetails(string token, string show_autoinc, bool part_only, string which_part, string length_mins, string starts_at)
        {
            User u = U(token);
            if (u == null) return;
            u.parts[N(show_autoinc)] = new LongPart { part_only = part_only, which_part = which_part ?? "", length_mins = length_mins ?? "", starts_at = starts_at ?? "" };
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public void RemoveShowFromWishlist(string token, string show_autoinc)
        {
            SetWishlist(token, show_autoinc, false);
        }

        [WebMethod]
        public void StoreSingleShowOnDB(string token, string performance_autoinc, string show_autoinc)
        {
            User u = U(token);
            Perf p = perfs.Find(x => x.no == N(performance_autoinc));
            if (u == null || p == null) return;
            Item it = u.items.Find(i => i.perf == p.no);
            u.items.RemoveAll(i => i.show == p.show && i.status == "P" && i != it);
            if (it == null) { it = NewItem(p, "C"); it.no = next_item++; u.items.Add(it); }
            it.status = "C";
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public void RemoveShowFromCalendar(string token, string performance_autoinc, string show_autoinc)
        {
            User u = U(token);
            if (u == null) return;
            u.items.RemoveAll(i => i.perf == N(performance_autoinc));
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public void StoreCancellation(string token, string performance_autoinc, string show_autoinc, string reason)
        {
            User u = U(token);
            if (u == null) return;
            u.ignored.Add(N(performance_autoinc));
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public void RemoveShowFromRemoved(string token, string performance_autoinc, string show_autoinc)
        {
            User u = U(token);
            if (u == null) return;
            u.ignored.Remove(N(performance_autoinc));
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public void FullyRemoveShowFromCalendar(string token, string calendar_autoinc, string show_autoinc)
        {
            User u = U(token);
            if (u == null) return;
            u.items.RemoveAll(i => i.no == N(calendar_autoinc));
            u.details.need_calculate = "Y";
        }

        [WebMethod]
        public CalcScheduleItem[] ReadCalendarFromDB(string token, bool confirmed_only)
        {
            User u = U(token) ?? guest;
            return u.items.FindAll(i => !confirmed_only || i.status == "C").OrderBy(i => i.from).Select(i => Calc(u, i)).ToArray();
        }

        [WebMethod]
        public void CalculateScheduledItems(string token, DateTime date_from, DateTime date_to, bool drop_provisional)
        {
            User u = U(token);
            if (u == null) return;
            if (drop_provisional) u.items.RemoveAll(i => i.status == "P");
            foreach (Show s in shows.FindAll(x => u.wishlist.Contains(x.no) && x.status == "" && !u.items.Exists(i => i.show == x.no)).OrderByDescending(x => Rating(u, x.no)))
            {
                foreach (Perf p in perfs.FindAll(x => x.show == s.no && x.status == "" && !u.ignored.Contains(x.no) && x.start >= date_from && x.start <= EndOf(date_to)))
                {
                    Item n = NewItem(p, "P");
                    LongPart lp = null;
                    int len = s.long_show && u.parts.TryGetValue(s.no, out lp) && lp.part_only ? N(lp.length_mins) : -1;
                    if (len > 0)
                    {
                        // The chosen part: the last minutes, from a given time, or else the first minutes.
                        DateTime from = lp.which_part == "L" ? p.end.AddMinutes(-len) : p.start;
                        TimeSpan at;
                        if (lp.which_part == "S" && TimeSpan.TryParse(lp.starts_at, inv, out at)) from = p.start.Date.Add(at).AddDays(at < p.start.TimeOfDay ? 1 : 0);
                        if (from >= p.start && from < p.end) { n.from = from; n.to = from.AddMinutes(len) < p.end ? from.AddMinutes(len) : p.end; }
                    }
                    if (Fits(u, n, p.price)) { n.no = next_item++; u.items.Add(n); break; }
                }
            }
            u.details.need_calculate = "N";
            u.details.last_calculated = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", inv);
        }

        // No overlap with any item (min_gap plus the walk between them), within the day's and the budget's limits.
        static bool Fits(User u, Item n, double price)
        {
            DBUser d = u.details;
            int count = 1;
            double spent = price;
            foreach (Item i in u.items)
            {
                double gap = d.min_gap + WalkMins(i.lat, i.lon, n.lat, n.lon, d.speed);
                if (n.from < i.to.AddMinutes(gap) && i.from < n.to.AddMinutes(gap)) return false;
                if (i.show <= 0) continue;
                spent += perfs.Find(p => p.no == i.perf).price;
                if (i.from.AddHours(-6).Date == n.from.AddHours(-6).Date) count++;
            }
            return (d.max_shows_per_day <= 0 || count <= d.max_shows_per_day) && (d.max_budget <= 0 || spent <= d.max_budget);
        }

        [WebMethod]
        public void GetNextScheduledDateFlex(string token, ref string show_autoinc, ref string performance_autoinc, ref DateTime next_time, ref string status, ref string venue_name, DateTime earliest_allowed)
        {
            User u = U(token) ?? guest;
            Item next = u.items.FindAll(i => i.show > 0 && i.from >= earliest_allowed).OrderBy(i => i.from).FirstOrDefault();
            show_autoinc = next == null ? "" : next.show.ToString();
            performance_autoinc = next == null ? "" : next.perf.ToString();
            status = next == null ? "" : next.status;
            venue_name = next == null ? "" : VenueOf(ShowOf(next.show)).name;
            if (next != null) next_time = next.from;
        }

        [WebMethod]
        public CalcScheduleItem[] GetNearbyShows(string token, double lat, double lon, DateTime from, double mins, double walk_mins, bool signed_in)
        {
            User u = (signed_in ? U(token) : null) ?? guest;
            double speed = u.details.speed > 0 ? u.details.speed : 3;
            if (lat < -900 || lon < -900) return new CalcScheduleItem[0];
            return perfs.FindAll(p => p.status == "" && ShowOf(p.show).status == "" && p.start >= from && p.start <= from.AddMinutes(mins))
                .Select(p => new { p, v = VenueOf(ShowOf(p.show)) })
                .Select(x => new { x.p, x.v, walk = WalkMins(lat, lon, x.v.lat, x.v.lon, speed) })
                .Where(x => x.walk <= walk_mins)
                .OrderBy(x => x.walk).ThenBy(x => x.v.number).ThenBy(x => x.p.start)
                .Select(x =>
                {
                    CalcScheduleItem c = Calc(u, NewItem(x.p, ""));
                    c.status = PerfStatus(u, x.p.no).ToLower();
                    c.nearby_on_wishlist = u.wishlist.Contains(x.p.show) ? "Y" : "";
                    return c;
                }).ToArray();
        }

        [WebMethod]
        public void GetLonLatForVenueNumber(string token, string venue_number, ref double lat, ref double lon)
        {
            Venue v;
            venues.TryGetValue((venue_number ?? "").Trim(), out v);
            lat = v == null ? -999 : v.lat;
            lon = v == null ? -999 : v.lon;
        }

        [WebMethod]
        public void GetLatLonFromPostcode(string token, string postcode, ref double lat, ref double lon)
        {
            double[] ll;
            postcodes.TryGetValue(Key(postcode), out ll);
            lat = ll == null ? -999 : ll[0];
            lon = ll == null ? -999 : ll[1];
        }

        [WebMethod]
        public void UpdateAllShowsForUser(string token, string keywords, string more_details, bool use_wishlist)
        {
            User u = U(token);
            if (u == null) return;
            u.scores.Clear();
            foreach (Show s in shows.FindAll(x => x.status == ""))
                u.scores[s.no] = 2 * Score(s, keywords) + Score(s, more_details) + (use_wishlist ? 5 * shows.Count(w => u.wishlist.Contains(w.no) && w.no != s.no && w.genre == s.genre) : 0);
        }

        // Each word of three letters or more scores for the fields of the show that contain it.
        static int Score(Show s, string text)
        {
            int score = 0;
            foreach (string w in Regex.Split((text ?? "").ToLower(), "[^a-z0-9]+").Where(x => x.Length >= 3))
                score += (s.title.ToLower().Contains(w) ? 10 : 0) + (s.genre.ToLower().Contains(w) ? 8 : 0) + (s.company.ToLower().Contains(w) ? 5 : 0) + (s.description.ToLower().Contains(w) ? 3 : 0);
            return score;
        }

        [WebMethod]
        public EdRecommendationResults[] GetRecommendations(string token, int max)
        {
            User u = U(token) ?? guest;
            return u.scores.Where(kv => kv.Value > 0 && !u.wishlist.Contains(kv.Key)).OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key).Take(max)
                .Select(kv => { Show s = ShowOf(kv.Key); return new EdRecommendationResults { show_autoinc = s.no, title = s.title, artist = s.company, description = s.description, score = kv.Value, on_wishlist = "N" }; }).ToArray();
        }

        [WebMethod]
        public void SetWishlistFromRecommendation(string token, string show_autoinc, bool on, int score)
        {
            User u = U(token);
            if (u == null) return;
            SetWish(u, show_autoinc, on);
            if (on && !u.ratings.ContainsKey(N(show_autoinc))) u.ratings[N(show_autoinc)] = Math.Min(score, 100).ToString();
        }

        [WebMethod]
        public bool SaveUserDetailsToDB(string token, DBUser user)
        {
            User u = U(token);
            if (u == null) return false;
            DBUser d = u.details;
            d.name = user.name ?? ""; d.from = user.from; d.to = user.to; d.min_gap = user.min_gap; d.min_sleep = user.min_sleep;
            d.speed = user.speed; d.max_shows_per_day = user.max_shows_per_day; d.max_budget = user.max_budget; d.need_calculate = "Y";
            return true;
        }

        [WebMethod]
        public string StoreFreeTextOnCalendar(string token, string calendar_autoinc, string free_text, DateTime date_from, DateTime date_to, string postcode)
        {
            User u = U(token);
            if (u == null) return "";
            Item it = u.items.Find(i => i.no == N(calendar_autoinc) && i.show <= 0);
            if (it == null) u.items.Add(it = new Item { no = next_item++ });
            it.text = free_text ?? ""; it.from = date_from; it.to = date_to; it.postcode = (postcode ?? "").Trim().ToUpper();
            GetLatLonFromPostcode(token, postcode, ref it.lat, ref it.lon);
            u.details.need_calculate = "Y";
            return it.no.ToString();
        }
    }
}
