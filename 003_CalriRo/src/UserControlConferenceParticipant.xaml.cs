/*
 * Shows one conference participant as a WPF row, turns that participant's state into images and
 * button visibility, and sends mute, unmute and drop requests through the adapter. The constructor
 * and UpdateParticipant copy the participant's flags into the IsDropped, IsMuted, IsHeld and
 * IsActiveSpeaker setters in that order. Each of those setters can overwrite the same state image,
 * so the last one applied decides what is shown. A moderator image is picked instead of a plain
 * participant image when the conference originator's extension equals the participant's. The row's
 * DataContext is a directory contact looked up by extension, or a placeholder when none matches.
 */
using DesktopIntegration.Adapter;

using System;
using System.Windows;
using System.Windows.Controls;

namespace CalriRo
{
	/// <summary>
	/// Interaction logic for UserControlConferenceParticipant.xaml
	/// </summary>
	public partial class UserControlConferenceParticipant : UserControl
	{
        /// <summary>
        /// Participant that drives this row; it is replaced on every UpdateParticipant call, and
        /// the state getters below read their values from it rather than from the backing fields.
        /// </summary>
        private Participant participant;
        /// <summary>
        /// Contact used as the DataContext; UpdateParticipant fills it from the directory or with a
        /// placeholder.
        /// </summary>
        private Contact _contact;
        private CallSessionData callData;
        private IAdapter adapter;
        /// <summary>
        /// Last value given to the IsDropped setter; UpdateParticipant reads it right after
        /// assigning IsDropped to decide whether the mute button is shown.
        /// </summary>
        private Boolean isDropped;
        /// <summary>
        /// Last values passed to the matching setters; the getters return the participant's own
        /// flags instead of these.
        /// </summary>
        private Boolean isHeld;
        private Boolean isActiveSpeaker;
        private Boolean isMuted;
        /// <summary>
        /// Backing store for ParticipantName, mirrored into TextBlockParticipantName.
        /// </summary>
        private String participantName;
     

		public UserControlConferenceParticipant(IAdapter _adapter, Participant _participant)
		{
			// Must run before UpdateParticipant, because UpdateParticipant writes to the named
			// XAML elements that InitializeComponent creates.
			this.InitializeComponent();
            this.participant = _participant;
            this.adapter = _adapter;
            // The participant and its Conference are dereferenced here without null checks, so
            // both must be set when the control is built.
            UpdateParticipant(this.participant);
		}

        public void SetCallData(CallSessionData data)
        {
            this.callData = data;
        }

 
        public Participant Participant
        {
            get { return participant; }
        }

        /// <summary>
        /// Setting this replaces the stored contact but leaves DataContext unchanged; only
        /// UpdateParticipant assigns DataContext.
        /// </summary>
        public Contact Contact
        {
            get { return _contact; }
            set { _contact = value; }
        }   

        /// <summary>
        /// The getter reports the participant's flag while the setter only restyles the row:
        /// dropped gives the exit image and hides the drop and mute buttons, not dropped gives the
        /// normal image and shows both buttons only when the conference allows dropping.
        /// </summary>
        public Boolean IsDropped
        {
            get { return participant.IsDropped; }
            set
            {
                isDropped = value;
                if (value)
                {
                    //set image to exit
                    if ((this.participant.Conference.Originator != null) &&
                       (this.participant.Conference.Originator.Extn == this.participant.Extn))
                    {
                        //set moderator image
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_exit.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_exit.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_exit.gif";
                    }
                    else
                    {
                        //normal img
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_exit.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_exit.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_exit.gif";
                    }
                    // With both buttons hidden, a dropped participant offers no drop or mute
                    // action from this row.
                    this.ImageButtonDropParticipant.Visibility = Visibility.Hidden;
                    
                    //hide the mute button
                    this.ImageButtonMuteParticipant.Visibility = Visibility.Hidden;
                }
                else
                {

                    //set image to normal
                    if ((this.participant.Conference.Originator != null) &&
                        (this.participant.Conference.Originator.Extn == this.participant.Extn))
                    {
                        //set moderator image
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                    }
                    else
                    {
                        //normal img
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                    }
                    // When dropping is not allowed, button visibility is left as it was. The mute
                    // button is tied here to CanDropParticipants, but UpdateParticipant resets
                    // mute visibility from CanMuteParticipants right after, so in that path its
                    // rule wins.
                    if (this.participant.Conference.CanDropParticipants)
                    {
                        this.ImageButtonDropParticipant.Visibility = Visibility.Visible;

                        //unhide the mute button
                        this.ImageButtonMuteParticipant.Visibility = Visibility.Visible;
                    }
                   
                }
            }
        }

        /// <summary>
        /// Changes only the state image, never the buttons. UpdateParticipant calls this only with
        /// true, so a participant that is no longer held keeps whatever image IsDropped and IsMuted
        /// left.
        /// </summary>
        public Boolean IsHeld
        {
            get { return participant.IsHeld; }
            set
            {
                isHeld = value;
                if (value)
                {
                    //set image to held
                    if ((this.participant.Conference.Originator != null) &&
                        (this.participant.Conference.Originator.Extn == this.participant.Extn))
                    {
                        //set moderator image
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_held.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_held.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_held.gif";
                    }

                    else
                    {
                        //normal img
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_held.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_held.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_held.gif";
                    }

                }
                else
                {
                    //set image to normal
                    if ((this.participant.Conference.Originator != null) &&
                        (this.participant.Conference.Originator.Extn == this.participant.Extn))
                    {
                        //set moderator image
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                    }
                    else
                    {
                        //normal img
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                    }
                   
                }
            }
        }

        /// <summary>
        /// Same pattern as IsHeld with the active-speaker images; UpdateParticipant calls it only
        /// with true and only for an unmuted participant.
        /// </summary>
        public Boolean IsActiveSpeaker
        {
            get { return participant.IsActiveSpeaker; }
            set
            {
                isActiveSpeaker = value;
                if (value)
                {
                    //set image to active speaker
                    if ((this.participant.Conference.Originator != null) &&
                        (this.participant.Conference.Originator.Extn == this.participant.Extn))
                    {
                        //set moderator image
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_new.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_new.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_new.gif";
                    }

                    else
                    {
                        //normal img
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_new.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_new.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_new.gif";
                    }

                }
                else
                {
                    //set image to normal
                    if ((this.participant.Conference.Originator != null) &&
                        (this.participant.Conference.Originator.Extn == this.participant.Extn))
                    {
                        //set moderator image
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                    }
                    else
                    {
                        //normal img
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                    }
                }
            }
        }

        /// <summary>
        /// Besides the state image, swaps all four images of the mute button and its tooltip so the
        /// button offers the opposite action: a muted participant gets the unmute artwork and the
        /// String_UnMuteParticipant tooltip.
        /// </summary>
        public Boolean IsMuted
        {
            get { return participant.IsMuted; }
            set
            {
                isMuted = value;
                if (value)
                {
                    ImageButtonMuteParticipant.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_BT.png";
                    ImageButtonMuteParticipant.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_RL.png";
                    ImageButtonMuteParticipant.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_RL.png";
                    ImageButtonMuteParticipant.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_unmute_GY.png";
                    // SetResourceReference binds the tooltip to the resource key dynamically, so
                    // replacing that string resource updates the tooltip without calling this
                    // setter again.
                    this.ImageButtonMuteParticipant.SetResourceReference(ToolTipProperty, @"String_UnMuteParticipant");
                    


                    //set image to muted
                    if ((this.participant.Conference.Originator != null) &&
                        (this.participant.Conference.Originator.Extn == this.participant.Extn))
                    {
                        //set moderator image
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_mute.gif";
                        // The mute image is applied whether or not the participant is dropped, so
                        // during UpdateParticipant a dropped, muted participant ends with the mute
                        // image in place of the exit image.
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_mute.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator_mute.gif";
                    }

                    else
                    {
                        //normal img
                        this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_mute.gif";
                        this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_mute.gif";
                        this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant_mute.gif";
                    }



                }
                else
                {
                    //set image to normal
                    ImageButtonMuteParticipant.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_BT.png";
                    ImageButtonMuteParticipant.ImageOver = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_RL.png";
                    ImageButtonMuteParticipant.ImageDown = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_RL.png";
                    ImageButtonMuteParticipant.ImageDisabled = @"pack://application:,,,/CalriRo;component/Images/callctrl_mute_GY.png";
                    this.ImageButtonMuteParticipant.SetResourceReference(ToolTipProperty, @"String_MuteParticipant");


                    //set image if not dropped
                    if (!this.participant.IsDropped)
                    {
                        // Reached only for a participant that is not dropped, so unmuting a
                        // dropped participant keeps the exit image that IsDropped set.
                        if ((this.participant.Conference.Originator != null) &&
                           (this.participant.Conference.Originator.Extn == this.participant.Extn))
                        {
                            //set moderator image
                            this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                            this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                            this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_moderator.gif";
                        }
                        else
                        {
                            //normal img
                            this.ImageButtonParticipantState.ImageNormal = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                            this.ImageButtonParticipantState.ImageOver = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                            this.ImageButtonParticipantState.ImageDown = @"pack://application:,,,/CalriRo;component/Images/listing_conf_participant.gif";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting the name also writes it straight into the text block, so the row shows it at
        /// once.
        /// </summary>
        public String ParticipantName
        {
            get { return participantName; }
            set
            {
                participantName = value;
                this.TextBlockParticipantName.Text = value;
            }
        }

        /// <summary>
        /// Reapplies the whole row from the given participant, and the order of steps matters. Drop
        /// state runs first, then mute, then hold, then active speaker, each free to overwrite the
        /// state image. For example, a held and muted participant ends with the held image because
        /// IsHeld runs after IsMuted, while a muted active speaker keeps the mute image because the
        /// active step is skipped.
        /// </summary>
        public void UpdateParticipant(Participant _participant)
        {
            this.participant = _participant;
            this.ParticipantName = participant.Name;
            // The state button is always made visible, whatever the participant's state.
            ImageButtonParticipantState.Visibility = Visibility.Visible;

            //update drop state
            if(participant.Conference.CanDropParticipants) {
                ImageButtonDropParticipant.Visibility = Visibility.Visible;
            }
            else
            {
                ImageButtonDropParticipant.Visibility = Visibility.Hidden;
            }
            // Runs after the visibility choice above, so it can hide the drop button again for a
            // dropped participant.
            IsDropped = participant.IsDropped;

            //update mute state
            if (participant.Conference.CanMuteParticipants)
            {
                // Reads the field IsDropped just set, which equals participant.IsDropped at this
                // point.
                if (!isDropped)
                {
                    ImageButtonMuteParticipant.Visibility = Visibility.Visible;
                }
                else
                {
                    ImageButtonMuteParticipant.Visibility = Visibility.Hidden;
                }
                
            }
            else
            {
                ImageButtonMuteParticipant.Visibility = Visibility.Hidden;
            }
            // Runs even when the participant is not muted, which resets the mute button's artwork
            // and tooltip to the mute action.
            IsMuted = participant.IsMuted;

            //update hold state
            if(participant.IsHeld)
            {
                // Only a held participant goes through IsHeld; otherwise the image from the
                // earlier steps stays.
                IsHeld = participant.IsHeld;
            }

            //update active state
            if ((!participant.IsMuted) && (participant.IsActiveSpeaker))
            {
                // Skipped for muted participants so the mute image is not replaced by the
                // active-speaker image.
                IsActiveSpeaker = (participant.IsActiveSpeaker);
            }

            // Looks up the contact by extension in the main control's contact directory;
            // GetInstance() and its DirectoryService are dereferenced without null checks.
            _contact = Utility.GetContactByNumber(this.participant.Extn, UserControlMain.GetInstance().DirectoryService.ContactDirectory);
            if (_contact == null)
            {
                // A placeholder keeps the avatar bindings supplied with a source when the
                // extension matches no contact.
                _contact = Utility.GetDummyContactForAvatar();
            }
            else
            {
                if (_contact.AvatarURI == null)
                {
                    // The generic avatar is written onto the returned contact object itself, so it
                    // stays set on that object after this call.
                    _contact.AvatarURI = new Uri(@"pack://application:,,,/CalriRo;component/Images/avatar_generic.png", UriKind.RelativeOrAbsolute);
                }
            }
            // XAML bindings in the row read the contact's fields, the avatar among them, through
            // this DataContext.
            this.DataContext = _contact;
        }

		private void ImageButtonMute_Click(object sender, RoutedEventArgs e)
		{
          
            // The click sends only the request; images change when the setters or
            // UpdateParticipant run again.
            MuteParticipantInConference(this.participant, this.participant.Conference);
		}

        /// <summary>
        /// Toggles mute. The choice reads this control's participant, not the argument, while the
        /// adapter receives the arguments: if the row's participant is muted,
        /// UnMuteParticipantInConference is called, otherwise MuteParticipantInConference.
        /// </summary>
        public void MuteParticipantInConference(Participant participant, Conferencce conf)
        {
            if (this.participant.IsMuted)
            {
                adapter.UnMuteParticipantInConference(participant, conf);
            }
            else
            {
                adapter.MuteParticipantInConference(participant, conf);
            }
            
        }



		private void ImageButtonDropParticipant_Click(object sender, RoutedEventArgs e)
		{

            // Sends the drop request for the row's participant and its conference; the row is
            // neither removed nor restyled here.
            adapter.DropParticipantFromConference(this.participant, this.participant.Conference);
		
		}
	}
}
