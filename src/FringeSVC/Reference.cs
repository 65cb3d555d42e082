namespace ElteVex.FringeSVC {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class EdSearchResult {
        
        private string autoincField;
        
        private string titleField;
        
        private string artistField;
        
        private string festivalField;
        
        private string genreField;
        
        private string venueField;
        
        private string wishlistField;
        
        private double ratingField;
        
        private System.DateTime firstshowField;
        
        private System.DateTime lastshowField;
        
        private int noshowsField;
        
        private string statusField;
        
        public string autoinc {
            get {
                return this.autoincField;
            }
            set {
                this.autoincField = value;
            }
        }
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string artist {
            get {
                return this.artistField;
            }
            set {
                this.artistField = value;
            }
        }
        
        public string festival {
            get {
                return this.festivalField;
            }
            set {
                this.festivalField = value;
            }
        }
        
        public string genre {
            get {
                return this.genreField;
            }
            set {
                this.genreField = value;
            }
        }
        
        public string venue {
            get {
                return this.venueField;
            }
            set {
                this.venueField = value;
            }
        }
        
        public string wishlist {
            get {
                return this.wishlistField;
            }
            set {
                this.wishlistField = value;
            }
        }
        
        public double rating {
            get {
                return this.ratingField;
            }
            set {
                this.ratingField = value;
            }
        }
        
        public System.DateTime firstshow {
            get {
                return this.firstshowField;
            }
            set {
                this.firstshowField = value;
            }
        }
        
        public System.DateTime lastshow {
            get {
                return this.lastshowField;
            }
            set {
                this.lastshowField = value;
            }
        }
        
        public int noshows {
            get {
                return this.noshowsField;
            }
            set {
                this.noshowsField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class EdRecommendationResults {
        
        private int show_autoincField;
        
        private string titleField;
        
        private string artistField;
        
        private string descriptionField;
        
        private int scoreField;
        
        private string on_wishlistField;
        
        public int show_autoinc {
            get {
                return this.show_autoincField;
            }
            set {
                this.show_autoincField = value;
            }
        }
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string artist {
            get {
                return this.artistField;
            }
            set {
                this.artistField = value;
            }
        }
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public int score {
            get {
                return this.scoreField;
            }
            set {
                this.scoreField = value;
            }
        }
        
        public string on_wishlist {
            get {
                return this.on_wishlistField;
            }
            set {
                this.on_wishlistField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class DBUser {
        
        private int usernumberField;
        
        private string emailField;
        
        private string nameField;
        
        private System.DateTime fromField;
        
        private System.DateTime toField;
        
        private int min_gapField;
        
        private double min_sleepField;
        
        private int min_lunchField;
        
        private int min_evening_mealField;
        
        private double speedField;
        
        private int max_shows_per_dayField;
        
        private double max_budgetField;
        
        private int no_peopleField;
        
        private bool friends_of_fringeField;
        
        private bool discountField;
        
        private bool familyField;
        
        private int no_concessionsField;
        
        private bool accessibilityField;
        
        private int no_shows_under_friends_discountField;
        
        private string need_calculateField;

        private string last_calculatedField;

        private string facebook_idField;
        
        public int usernumber {
            get {
                return this.usernumberField;
            }
            set {
                this.usernumberField = value;
            }
        }
        
        public string email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public System.DateTime from {
            get {
                return this.fromField;
            }
            set {
                this.fromField = value;
            }
        }
        
        public System.DateTime to {
            get {
                return this.toField;
            }
            set {
                this.toField = value;
            }
        }
        
        public int min_gap {
            get {
                return this.min_gapField;
            }
            set {
                this.min_gapField = value;
            }
        }
        
        public double min_sleep {
            get {
                return this.min_sleepField;
            }
            set {
                this.min_sleepField = value;
            }
        }
        
        public int min_lunch {
            get {
                return this.min_lunchField;
            }
            set {
                this.min_lunchField = value;
            }
        }
        
        public int min_evening_meal {
            get {
                return this.min_evening_mealField;
            }
            set {
                this.min_evening_mealField = value;
            }
        }
        
        public double speed {
            get {
                return this.speedField;
            }
            set {
                this.speedField = value;
            }
        }
        
        public int max_shows_per_day {
            get {
                return this.max_shows_per_dayField;
            }
            set {
                this.max_shows_per_dayField = value;
            }
        }
        
        public double max_budget {
            get {
                return this.max_budgetField;
            }
            set {
                this.max_budgetField = value;
            }
        }
        
        public int no_people {
            get {
                return this.no_peopleField;
            }
            set {
                this.no_peopleField = value;
            }
        }
        
        public bool friends_of_fringe {
            get {
                return this.friends_of_fringeField;
            }
            set {
                this.friends_of_fringeField = value;
            }
        }
        
        public bool discount {
            get {
                return this.discountField;
            }
            set {
                this.discountField = value;
            }
        }
        
        public bool family {
            get {
                return this.familyField;
            }
            set {
                this.familyField = value;
            }
        }
        
        public int no_concessions {
            get {
                return this.no_concessionsField;
            }
            set {
                this.no_concessionsField = value;
            }
        }
        
        public bool accessibility {
            get {
                return this.accessibilityField;
            }
            set {
                this.accessibilityField = value;
            }
        }
        
        public int no_shows_under_friends_discount {
            get {
                return this.no_shows_under_friends_discountField;
            }
            set {
                this.no_shows_under_friends_discountField = value;
            }
        }
        
        public string need_calculate {
            get {
                return this.need_calculateField;
            }
            set {
                this.need_calculateField = value;
            }
        }
        
        public string last_calculated {
            get {
                return this.last_calculatedField;
            }
            set {
                this.last_calculatedField = value;
            }
        }
        
        public string facebook_id {
            get {
                return this.facebook_idField;
            }
            set {
                this.facebook_idField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class EdPerformances {
        
        private string autoincField;
        
        private string concessionField;
        
        private string concession_additionalField;
        
        private string concession_familyField;
        
        private string endField;
        
        private string priceField;
        
        private string startField;
        
        private string titleField;
        
        private double lonField;
        
        private double latField;
        
        private string statusField;
        
        private int performance_autoincField;
        
        public string autoinc {
            get {
                return this.autoincField;
            }
            set {
                this.autoincField = value;
            }
        }
        
        public string concession {
            get {
                return this.concessionField;
            }
            set {
                this.concessionField = value;
            }
        }
        
        public string concession_additional {
            get {
                return this.concession_additionalField;
            }
            set {
                this.concession_additionalField = value;
            }
        }
        
        public string concession_family {
            get {
                return this.concession_familyField;
            }
            set {
                this.concession_familyField = value;
            }
        }
        
        public string end {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
            }
        }
        
        public string price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        public string start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
            }
        }
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public double lon {
            get {
                return this.lonField;
            }
            set {
                this.lonField = value;
            }
        }
        
        public double lat {
            get {
                return this.latField;
            }
            set {
                this.latField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public int performance_autoinc {
            get {
                return this.performance_autoincField;
            }
            set {
                this.performance_autoincField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class CalcScheduleItem {
        
        private string autoincField;
        
        private string user_autoincField;
        
        private System.DateTime date_fromField;
        
        private System.DateTime date_toField;
        
        private string show_autoincField;
        
        private string free_textField; 
        
        private string venue_nameField;
        
        private string postcodeField;
        
        private double latField;
        
        private double lonField;
        
        private string statusField;
        
        private string performance_autoincField;
        
        private double priceField;
        
        private double ratingField;
        
        private string two_for_one_discountField;
        
        private string friends_discountField;

        private string show_statusField;

        private string nearby_on_wishlistField;

        private bool is_performance_ignoredField;
        
        private bool is_performance_deletedField;
        
        public string autoinc {
            get {
                return this.autoincField;
            }
            set {
                this.autoincField = value;
            }
        }
        
        public string user_autoinc {
            get {
                return this.user_autoincField;
            }
            set {
                this.user_autoincField = value;
            }
        }
        
        public System.DateTime date_from {
            get {
                return this.date_fromField;
            }
            set {
                this.date_fromField = value;
            }
        }
        
        public System.DateTime date_to {
            get {
                return this.date_toField;
            }
            set {
                this.date_toField = value;
            }
        }
        
        public string show_autoinc {
            get {
                return this.show_autoincField;
            }
            set {
                this.show_autoincField = value;
            }
        }
        
        public string free_text {
            get {
                return this.free_textField;
            }
            set {
                this.free_textField = value;
            }
        }
        
        public string venue_name {
            get {
                return this.venue_nameField;
            }
            set {
                this.venue_nameField = value;
            }
        }
        
        public string postcode {
            get {
                return this.postcodeField;
            }
            set {
                this.postcodeField = value;
            }
        }
        
        public double lat {
            get {
                return this.latField;
            }
            set {
                this.latField = value;
            }
        }
        
        public double lon {
            get {
                return this.lonField;
            }
            set {
                this.lonField = value;
            }
        }
        
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string performance_autoinc {
            get {
                return this.performance_autoincField;
            }
            set {
                this.performance_autoincField = value;
            }
        }
        
        public double price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        public double rating {
            get {
                return this.ratingField;
            }
            set {
                this.ratingField = value;
            }
        }
        
        public string two_for_one_discount {
            get {
                return this.two_for_one_discountField;
            }
            set {
                this.two_for_one_discountField = value;
            }
        }
        
        public string friends_discount {
            get {
                return this.friends_discountField;
            }
            set {
                this.friends_discountField = value;
            }
        }
        
        public string show_status {
            get {
                return this.show_statusField;
            }
            set {
                this.show_statusField = value;
            }
        }
        
        public string nearby_on_wishlist {
            get {
                return this.nearby_on_wishlistField;
            }
            set {
                this.nearby_on_wishlistField = value;
            }
        }
        
        public bool is_performance_ignored {
            get {
                return this.is_performance_ignoredField;
            }
            set {
                this.is_performance_ignoredField = value;
            }
        }
        
        public bool is_performance_deleted {
            get {
                return this.is_performance_deletedField;
            }
            set {
                this.is_performance_deletedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="FringeService2020Soap", Namespace="http://tempuri.org/")]
    public partial class FringeService2020 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public FringeService2020() {
            string url = System.Environment.GetEnvironmentVariable("FRINGE_SERVICE_URL");
            if (string.IsNullOrEmpty(url)) {
                url = "https://www.festivalguide.example/FringeService2020.asmx";
            }
            this.Url = url;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckLogon", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckLogon(string email, string password, out string name, out int usernumber, out string err, string app_version, string logon_type, out bool test_password, out bool first_time) {
            object[] results = this.Invoke("CheckLogon", new object[] {
                        email,
                        password,
                        app_version,
                        logon_type});
            name = ((string)(results[1]));
            usernumber = ((int)(results[2]));
            err = ((string)(results[3]));
            test_password = ((bool)(results[4]));
            first_time = ((bool)(results[5]));
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RegisterUser", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RegisterUser(string reg_key, string email, string name, string password1, string password2, out string err, string app_version, string logon_type) {
            object[] results = this.Invoke("RegisterUser", new object[] {
                        reg_key,
                        email,
                        name,
                        password1,
                        password2,
                        app_version,
                        logon_type});
            err = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveOptIn", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveOptIn(string token, bool opt_in) {
            this.Invoke("SaveOptIn", new object[] {
                        token,
                        opt_in});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LogLogonAttempt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void LogLogonAttempt(string email, string attempt_type, string app_version, string extra) {
            this.Invoke("LogLogonAttempt", new object[] {
                        email,
                        attempt_type,
                        app_version,
                        extra});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSearchInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EdSearchResult[] GetSearchInfo(string token, string search_text, bool wishlist, string genre, bool browse) {
            object[] results = this.Invoke("GetSearchInfo", new object[] {
                        token,
                        search_text,
                        wishlist,
                        genre,
                        browse});
            return ((EdSearchResult[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReadWishlistNotOnCalendarFromDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EdSearchResult[] ReadWishlistNotOnCalendarFromDB(string token) {
            object[] results = this.Invoke("ReadWishlistNotOnCalendarFromDB", new object[] {
                        token});
            return ((EdSearchResult[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetRandomShowNo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetRandomShowNo(string token) {
            object[] results = this.Invoke("GetRandomShowNo", new object[] {
                        token});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetShowDetailsV2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetShowDetailsV2(string token, string show_autoinc, ref string wishlist, ref string rating, ref string showname, ref string actors, ref string companyname, ref string genre, ref string description, ref string venuecode, ref string venuename, ref string venueaddress, ref string venuepostcode, ref string website, ref string showonsale, ref string warnings, ref string age_limit, ref string on_sale_from, ref string late_entry_allowed, ref string wheelchair_accessible, ref string re_entry_allowed, ref string min_age, ref string performance_room, ref string photo_reference, ref string air_conditioned, ref string image_url, ref string sgn, ref string latitude, ref string longitude, ref bool long_show, ref string whichpart, ref int length, ref string starttime) {
            object[] results = this.Invoke("GetShowDetailsV2", new object[] {
                        token,
                        show_autoinc,
                        wishlist,
                        rating,
                        showname,
                        actors,
                        companyname,
                        genre,
                        description,
                        venuecode,
                        venuename,
                        venueaddress,
                        venuepostcode,
                        website,
                        showonsale,
                        warnings,
                        age_limit,
                        on_sale_from,
                        late_entry_allowed,
                        wheelchair_accessible,
                        re_entry_allowed,
                        min_age,
                        performance_room,
                        photo_reference,
                        air_conditioned,
                        image_url,
                        sgn,
                        latitude,
                        longitude,
                        long_show,
                        whichpart,
                        length,
                        starttime});
            wishlist = ((string)(results[0]));
            rating = ((string)(results[1]));
            showname = ((string)(results[2]));
            actors = ((string)(results[3]));
            companyname = ((string)(results[4]));
            genre = ((string)(results[5]));
            description = ((string)(results[6]));
            venuecode = ((string)(results[7]));
            venuename = ((string)(results[8]));
            venueaddress = ((string)(results[9]));
            venuepostcode = ((string)(results[10]));
            website = ((string)(results[11]));
            showonsale = ((string)(results[12]));
            warnings = ((string)(results[13]));
            age_limit = ((string)(results[14]));
            on_sale_from = ((string)(results[15]));
            late_entry_allowed = ((string)(results[16]));
            wheelchair_accessible = ((string)(results[17]));
            re_entry_allowed = ((string)(results[18]));
            min_age = ((string)(results[19]));
            performance_room = ((string)(results[20]));
            photo_reference = ((string)(results[21]));
            air_conditioned = ((string)(results[22]));
            image_url = ((string)(results[23]));
            sgn = ((string)(results[24]));
            latitude = ((string)(results[25]));
            longitude = ((string)(results[26]));
            long_show = ((bool)(results[27]));
            whichpart = ((string)(results[28]));
            length = ((int)(results[29]));
            starttime = ((string)(results[30]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetUserDetailsFromDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetUserDetailsFromDB(string token, ref DBUser user) {
            object[] results = this.Invoke("GetUserDetailsFromDB", new object[] {
                        token,
                        user});
            user = ((DBUser)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPerformancesForShow", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EdPerformances[] GetPerformancesForShow(string token, string show_autoinc, System.DateTime date_from, System.DateTime date_to, bool include_cancelled, double lat, double lon) {
            object[] results = this.Invoke("GetPerformancesForShow", new object[] {
                        token,
                        show_autoinc,
                        date_from,
                        date_to,
                        include_cancelled,
                        lat,
                        lon});
            return ((EdPerformances[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCancelledWishlist", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EdSearchResult[] GetCancelledWishlist(string token) {
            object[] results = this.Invoke("GetCancelledWishlist", new object[] {
                        token});
            return ((EdSearchResult[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCancelledPerformances", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CalcScheduleItem[] GetCancelledPerformances(string token) {
            object[] results = this.Invoke("GetCancelledPerformances", new object[] {
                        token});
            return ((CalcScheduleItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetWishlist", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetWishlist(string token, string show_autoinc, bool on) {
            this.Invoke("SetWishlist", new object[] {
                        token,
                        show_autoinc,
                        on});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetRatingBefore", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetRatingBefore(string token, string show_autoinc, string rating) {
            this.Invoke("SetRatingBefore", new object[] {
                        token,
                        show_autoinc,
                        rating});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetLongShowDetails", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetLongShowDetails(string token, string show_autoinc, bool part_only, string which_part, string length_mins, string starts_at) {
            this.Invoke("SetLongShowDetails", new object[] {
                        token,
                        show_autoinc,
                        part_only,
                        which_part,
                        length_mins,
                        starts_at});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RemoveShowFromWishlist", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveShowFromWishlist(string token, string show_autoinc) {
            this.Invoke("RemoveShowFromWishlist", new object[] {
                        token,
                        show_autoinc});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/StoreSingleShowOnDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StoreSingleShowOnDB(string token, string performance_autoinc, string show_autoinc) {
            this.Invoke("StoreSingleShowOnDB", new object[] {
                        token,
                        performance_autoinc,
                        show_autoinc});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RemoveShowFromCalendar", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveShowFromCalendar(string token, string performance_autoinc, string show_autoinc) {
            this.Invoke("RemoveShowFromCalendar", new object[] {
                        token,
                        performance_autoinc,
                        show_autoinc});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/StoreCancellation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StoreCancellation(string token, string performance_autoinc, string show_autoinc, string reason) {
            this.Invoke("StoreCancellation", new object[] {
                        token,
                        performance_autoinc,
                        show_autoinc,
                        reason});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RemoveShowFromRemoved", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveShowFromRemoved(string token, string performance_autoinc, string show_autoinc) {
            this.Invoke("RemoveShowFromRemoved", new object[] {
                        token,
                        performance_autoinc,
                        show_autoinc});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/FullyRemoveShowFromCalendar", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void FullyRemoveShowFromCalendar(string token, string calendar_autoinc, string show_autoinc) {
            this.Invoke("FullyRemoveShowFromCalendar", new object[] {
                        token,
                        calendar_autoinc,
                        show_autoinc});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReadCalendarFromDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CalcScheduleItem[] ReadCalendarFromDB(string token, bool confirmed_only) {
            object[] results = this.Invoke("ReadCalendarFromDB", new object[] {
                        token,
                        confirmed_only});
            return ((CalcScheduleItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CalculateScheduledItems", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CalculateScheduledItems(string token, System.DateTime date_from, System.DateTime date_to, bool drop_provisional) {
            this.Invoke("CalculateScheduledItems", new object[] {
                        token,
                        date_from,
                        date_to,
                        drop_provisional});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetNextScheduledDateFlex", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetNextScheduledDateFlex(string token, ref string show_autoinc, ref string performance_autoinc, ref System.DateTime next_time, ref string status, ref string venue_name, System.DateTime earliest_allowed) {
            object[] results = this.Invoke("GetNextScheduledDateFlex", new object[] {
                        token,
                        show_autoinc,
                        performance_autoinc,
                        next_time,
                        status,
                        venue_name,
                        earliest_allowed});
            show_autoinc = ((string)(results[0]));
            performance_autoinc = ((string)(results[1]));
            next_time = ((System.DateTime)(results[2]));
            status = ((string)(results[3]));
            venue_name = ((string)(results[4]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetNearbyShows", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CalcScheduleItem[] GetNearbyShows(string token, double lat, double lon, System.DateTime from, double mins, double walk_mins, bool signed_in) {
            object[] results = this.Invoke("GetNearbyShows", new object[] {
                        token,
                        lat,
                        lon,
                        from,
                        mins,
                        walk_mins,
                        signed_in});
            return ((CalcScheduleItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetLonLatForVenueNumber", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetLonLatForVenueNumber(string token, string venue_number, ref double lat, ref double lon) {
            object[] results = this.Invoke("GetLonLatForVenueNumber", new object[] {
                        token,
                        venue_number,
                        lat,
                        lon});
            lat = ((double)(results[0]));
            lon = ((double)(results[1]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetLatLonFromPostcode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetLatLonFromPostcode(string token, string postcode, ref double lat, ref double lon) {
            object[] results = this.Invoke("GetLatLonFromPostcode", new object[] {
                        token,
                        postcode,
                        lat,
                        lon});
            lat = ((double)(results[0]));
            lon = ((double)(results[1]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateAllShowsForUser", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateAllShowsForUser(string token, string keywords, string more_details, bool use_wishlist) {
            this.Invoke("UpdateAllShowsForUser", new object[] {
                        token,
                        keywords,
                        more_details,
                        use_wishlist});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetRecommendations", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EdRecommendationResults[] GetRecommendations(string token, int max) {
            object[] results = this.Invoke("GetRecommendations", new object[] {
                        token,
                        max});
            return ((EdRecommendationResults[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetWishlistFromRecommendation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetWishlistFromRecommendation(string token, string show_autoinc, bool on, int score) {
            this.Invoke("SetWishlistFromRecommendation", new object[] {
                        token,
                        show_autoinc,
                        on,
                        score});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveUserDetailsToDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SaveUserDetailsToDB(string token, DBUser user) {
            object[] results = this.Invoke("SaveUserDetailsToDB", new object[] {
                        token,
                        user});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/StoreFreeTextOnCalendar", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string StoreFreeTextOnCalendar(string token, string calendar_autoinc, string free_text, System.DateTime date_from, System.DateTime date_to, string postcode) {
            object[] results = this.Invoke("StoreFreeTextOnCalendar", new object[] {
                        token,
                        calendar_autoinc,
                        free_text,
                        date_from,
                        date_to,
                        postcode});
            return ((string)(results[0]));
        }
    }
}
