#pragma warning disable 1591

using System.Xml.Serialization;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class DorlaVexMeetMeConferences {
    
    private DorlaVexMeetMeConference[] conferencesField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlArrayItemAttribute("Conference", IsNullable=false)]
    public DorlaVexMeetMeConference[] Conferences {
        get {
            return this.conferencesField;
        }
        set {
            this.conferencesField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class DorlaVexMeetMeConference {
    
    private string bridgeIdField;
    
    private string conferenceIdField;
    
    private string titleField;
    
    private string typeField;
    
    private System.DateTime startTimeField;
    
    private ushort durationField;
    
    private string moderatorPinField;
    
    private string phoneNumberField;
    
    private string callMeNowLinkField;
    
    private string invitationTextField;
    
    /// <remarks/>
    public string BridgeId {
        get {
            return this.bridgeIdField;
        }
        set {
            this.bridgeIdField = value;
        }
    }
    
    /// <remarks/>
    public string ConferenceId {
        get {
            return this.conferenceIdField;
        }
        set {
            this.conferenceIdField = value;
        }
    }
    
    /// <remarks/>
    public string Title {
        get {
            return this.titleField;
        }
        set {
            this.titleField = value;
        }
    }
    
    /// <remarks/>
    public string Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    /// <remarks/>
    public System.DateTime StartTime {
        get {
            return this.startTimeField;
        }
        set {
            this.startTimeField = value;
        }
    }
    
    /// <remarks/>
    public ushort Duration {
        get {
            return this.durationField;
        }
        set {
            this.durationField = value;
        }
    }
    
    /// <remarks/>
    public string ModeratorPin {
        get {
            return this.moderatorPinField;
        }
        set {
            this.moderatorPinField = value;
        }
    }
    
    /// <remarks/>
    public string PhoneNumber {
        get {
            return this.phoneNumberField;
        }
        set {
            this.phoneNumberField = value;
        }
    }
    
    /// <remarks/>
    public string CallMeNowLink {
        get {
            return this.callMeNowLinkField;
        }
        set {
            this.callMeNowLinkField = value;
        }
    }
    
    /// <remarks/>
    public string InvitationText {
        get {
            return this.invitationTextField;
        }
        set {
            this.invitationTextField = value;
        }
    }
}

#pragma warning restore 1591
