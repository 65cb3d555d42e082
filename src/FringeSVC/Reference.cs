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
}
