/*
 * Code-behind for a files grid that keeps grid selection and each FileModel.IsSelected flag in
 * step in both directions. User selection changes are copied into the models.
 * SyncControlSelectionWithFilesCollection pushes model flags back into the grid, with the handler
 * detached so the push does not echo back. Attaching the control to its model on DataContext
 * change lets the model call that sync method.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.UserControls.Files
{
    public sealed partial class FilesControl : MvvmUserControl<FilesControlModel>
    {
        public FilesControl()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Detaching the old model first means a model that is swapped out no longer holds
                // a reference to this control.
                DataContextChanged += (sender, e) =>
                {
                    var oldModel = e.OldValue as FilesControlModel;
                    if (oldModel != null)
                    {
                        oldModel.SetFilesControl(null);
                    }
                    var newModel = e.NewValue as FilesControlModel;
                    if (newModel != null)
                    {
                        newModel.SetFilesControl(this);
                    }
                };
            }
        }

        private void GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The grid's items must be FileModel instances, because the foreach cast throws for
            // anything else.
            foreach (FileModel removedFile in e.RemovedItems)
                removedFile.IsSelected = false;
            foreach (FileModel addedFile in e.AddedItems)
                addedFile.IsSelected = true;
        }

        public void SyncControlSelectionWithFilesCollection()
        {
            // Without detaching, every Add or Remove below would fire GridSelectionChanged and
            // rewrite the models' IsSelected flags while they are being read.
            _dataGrid.SelectionChanged -= GridSelectionChanged;
            _dataGrid.BeginUpdateSelectedItems();
            try
            {
                // Holds the grid's currently selected files by Id. A duplicate Id among the
                // selected items would make Add throw.
                var selectedFiles = new Dictionary<System.Guid, bool>(ViewModel.Files.Count);
                foreach (FileModel file in _dataGrid.SelectedItems)
                {
                    selectedFiles.Add(file.Id, true);
                }

                // For example, if the grid has A and B selected while the models mark A and C,
                // this loop removes B and the next loop adds C.
                foreach (var file in ViewModel.Files.Where(f => !f.IsSelected))
                {
                    if (selectedFiles.ContainsKey(file.Id))
                        _dataGrid.SelectedItems.Remove(file);
                }

                foreach(var file in ViewModel.Files.Where(f => f.IsSelected))
                {
                    if (!selectedFiles.ContainsKey(file.Id))
                        _dataGrid.SelectedItems.Add(file);
                }
            }
            finally
            {
                _dataGrid.EndUpdateSelectedItems();
            }
            _dataGrid.SelectionChanged += GridSelectionChanged;
        }
    }
}
