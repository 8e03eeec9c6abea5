/*
 * Lets the user add and remove tags on the Experiment passed in when the dialog opens. On OK it
 * sends the updated name and tags to the data engine and closes. Tags are edited directly on
 * Experiment.Tags. ShowAddTag hides the add field once five tags exist, and AddTagCommand is
 * re-checked whenever NewTag or the tag list changes. Saving runs in the background: the dialog
 * subscribes to the update event, calls UpdateExperimentNameAndTags and closes at once, and an
 * audit entry is written later when the event reports IsDone.
 */
using System.Linq;
using Pegasus.Client.Core.ViewObjects;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Prism.Mvvm;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Contracts.DataEngine;
using Pegasus.Client.Core.Infrastructure;
using SecurityInterfaces;
using System;
using System.Collections.Generic;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class ManageTagsDialogViewModel : BindableBase, IDialogAware
    {
        #region Delegate Commands
        private IEventAggregator _eventAggregator;
        private Experiment _experiment;
        private IDataEngineClient _dataEngineClient;
        private IDialogService _dialogService;
        private string _newTag;

        public DelegateCommand<string> CloseCommand { get; }
        public DelegateCommand AddTagCommand { get; }
        public DelegateCommand<string> DeleteTagCommand { get; }
        #endregion

        #region Properties

        public Experiment Experiment
        {
            get => _experiment;
            set { SetProperty(ref _experiment, value); }
        }

        private bool _showAddTag = true;
        public ManageTagsDialogViewModel(IDialogService dialogService, IDataEngineClient dataEngineClient, IEventAggregator eventAggregator)
        {
            _dialogService = dialogService;

            CloseCommand = new DelegateCommand<string>(Close);
            AddTagCommand = new DelegateCommand(AddTag, CanAddTag);
            DeleteTagCommand = new DelegateCommand<string>(DeleteTag);
            _dataEngineClient = dataEngineClient;
            _eventAggregator = eventAggregator;
        }

        public bool ShowAddTag
        {
            get
            {
                return _showAddTag;
            }
            set { SetProperty(ref _showAddTag, value); }
        }

        public string NewTag
        {
            get => _newTag;
            set
            {
                _newTag = value;
                RaisePropertyChanged();
                // Each change re-checks the add button, so it follows the emptiness and duplicate
                // rules as the user types.
                AddTagCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        ///Add the new tag to the experiment
        /// </summary> 
        public void AddTag()
        {
            // The field is hidden first, so it stays hidden if there is no experiment. Otherwise
            // it shows again only while fewer than five tags exist; adding the fifth tag leaves it
            // hidden.
            ShowAddTag = false;
            if (_experiment == null)
                return ;

            _experiment.Tags.Add(NewTag);
            // Clearing through the setter also disables AddTagCommand until a new name is typed.
            NewTag = "";
            ShowAddTag = _experiment.Tags.Count < 5 ? true : false;
        }


        /// <summary>
        ///Check the tag if can be added to experiment or not.
        /// </summary> 
        public bool CanAddTag()
        {
            if (!string.IsNullOrEmpty(NewTag))
            {
                // The comparison ignores case, so with an existing tag "ph", typing "PH" returns
                // false.
                List<string> lower_tags = _experiment.Tags.Select(x => x.ToLower()).ToList();
                return !lower_tags.Contains(NewTag.ToLower());
            }

            return false;
        }


        /// <summary>
        ///Delete the tag from experiments
        /// </summary> 
        public void DeleteTag(string tag)
        {
            if (_experiment == null)
                return;

            _experiment.Tags.Remove(tag);
            // Removing a tag can mean the typed NewTag is no longer a duplicate, so the add
            // command is re-checked.
            AddTagCommand.RaiseCanExecuteChanged();
            ShowAddTag = _experiment.Tags.Count < 5 ? true : false;
        }

        /// <summary>
        /// Request to close the dialog
        /// </summary>  
        private void Close(string parameter)
        {
            var result = ButtonResult.Cancel;

            // Only the exact parameter "OK" saves; any other value, including null, closes with
            // Cancel.
            if (parameter == "OK")
            {
                result = ButtonResult.OK;
                //update the experiment with new tags
                _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Subscribe(HandleExperimentNameTagsUpdateEvent);
                // The dialog closes right after this call without waiting for the update; the
                // audit happens later in the handler.
                _dataEngineClient.UpdateExperimentNameAndTags(Experiment);
            }
            //close the dialog window
            RequestClose?.Invoke(new DialogResult(result));
        }

        private void HandleExperimentNameTagsUpdateEvent(IExperimentNameTagsUpdateEvent databaseUpdateEvent)
        {
            // Events not yet marked done are ignored and the handler stays subscribed, so it runs
            // again for a later event.
            if (databaseUpdateEvent.IsDone)
            {
                var audit_message = $"The tags of experiment \"{Experiment.Name}\" was updated.";
                List<string> audit_data_items = new List<string>()
                {
                audit_message, string.Empty,
                "Tags"
                };

                var reason = $"Updated tags for experiment \"{Experiment.Name}\".";
                //audit the event of the tags change
                GlobalSettings.SecurityService.AddAuditEvent(AuditEventId.DataReview, AuditEventCategory.Data, AuditEventSeverity.Informational, audit_data_items, reason, Guid.NewGuid(), "Experiment");

                // Unsubscribing after the audit keeps a later update event from writing a second
                // entry through this handler.
                _eventAggregator.GetEvent<PubSubEvent<IExperimentNameTagsUpdateEvent>>().Unsubscribe(HandleExperimentNameTagsUpdateEvent);
            }
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            Experiment = parameters.GetValue<Experiment>("Experiment");
            // This reads Experiment.Tags at once, so the "Experiment" parameter must be present.
            // The add field starts hidden when five or more tags already exist.
            ShowAddTag = _experiment.Tags.Count < 5 ? true : false;
        }
        public string Title { get; }
        public event Action<IDialogResult> RequestClose;
        #endregion
    }
}
