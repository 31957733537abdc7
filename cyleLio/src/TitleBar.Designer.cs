namespace cyleLio {
    
    
    /// <summary>
    /// TitleBar
    /// </summary>
    public partial class TitleBar : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        #pragma warning disable 1591

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                this._this = ((TitleBar)(target));
                return;
            case 2:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding2_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding2_Executed);
                return;
            case 3:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding3_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding3_Executed);
                return;
            case 4:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding4_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding4_Executed);
                return;
            case 5:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding5_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding5_Executed);
                return;
            case 6:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding6_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding6_Executed);
                return;
            case 7:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding7_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding7_Executed);
                return;
            case 8:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding8_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding8_Executed);
                return;
            case 9:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding9_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding9_Executed);
                return;
            case 10:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding10_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding10_Executed);
                return;
            case 11:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding11_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding11_Executed);
                return;
            case 12:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding12_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding12_Executed);
                return;
            case 13:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding13_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding13_Executed);
                return;
            case 14:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding14_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding14_Executed);
                return;
            case 15:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding15_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding15_Executed);
                return;
            case 16:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding16_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding16_Executed);
                return;
            case 17:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding17_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding17_Executed);
                return;
            case 18:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding14_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding14_Executed);
                return;
            case 19:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding15_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding15_Executed);
                return;
            case 20:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding16_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding16_Executed);
                return;
            case 21:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding17_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding17_Executed);
                return;
            case 22:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding22_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding22_Executed);
                return;
            case 23:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding23_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding23_Executed);
                return;
            case 24:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding24_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding24_Executed);
                return;
            case 25:
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding25_CanExecute);
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding25_Executed);
                return;
            case 26:
                this.menuFileOpen = ((System.Windows.Controls.MenuItem)(target));
                return;
            case 28:
                this.miChanges = ((System.Windows.Controls.MenuItem)(target));
                this.miChanges.Click += new System.Windows.RoutedEventHandler(this.miChanges_Click);
                return;
            case 29:
                this.miComments = ((System.Windows.Controls.MenuItem)(target));
                this.miComments.Click += new System.Windows.RoutedEventHandler(this.miComments_Click);
                return;
            case 30:
                this.miOverview = ((System.Windows.Controls.MenuItem)(target));
                this.miOverview.Click += new System.Windows.RoutedEventHandler(this.miOverview_Click);
                return;
            case 31:
                this.miStaging = ((System.Windows.Controls.MenuItem)(target));
                this.miStaging.Click += new System.Windows.RoutedEventHandler(this.miStaging_Click);
                return;
            case 32:
                this.miPhotos = ((System.Windows.Controls.MenuItem)(target));
                this.miPhotos.Click += new System.Windows.RoutedEventHandler(this.miPhotos_Click);
                return;
            case 33:
                this.miOthers = ((System.Windows.Controls.MenuItem)(target));
                this.miOthers.Click += new System.Windows.RoutedEventHandler(this.miOthers_Click);
                return;
            case 34:
                this.mnuHelpWhatsNew = ((System.Windows.Controls.MenuItem)(target));
                this.mnuHelpWhatsNew.Click += new System.Windows.RoutedEventHandler(this.mnuHelpWhatsNew_Click);
                return;
            case 35:
                this.mnuGettingStartedGuide = ((System.Windows.Controls.MenuItem)(target));
                this.mnuGettingStartedGuide.Click += new System.Windows.RoutedEventHandler(this.mnuGettingStartedGuide_Click);
                return;
            case 36:
                this.miChinese = ((System.Windows.Controls.MenuItem)(target));
                this.miChinese.Checked += new System.Windows.RoutedEventHandler(this.miChinese_Checked);
                return;
            case 37:
                this.miEnglish = ((System.Windows.Controls.MenuItem)(target));
                this.miEnglish.Checked += new System.Windows.RoutedEventHandler(this.miEnglish_Checked);
                return;
            case 38:
                this.miGerman = ((System.Windows.Controls.MenuItem)(target));
                this.miGerman.Checked += new System.Windows.RoutedEventHandler(this.miGerman_Checked);
                return;
            case 39:
                this.miSpanish = ((System.Windows.Controls.MenuItem)(target));
                this.miSpanish.Checked += new System.Windows.RoutedEventHandler(this.miSpanish_Checked);
                return;
            case 40:
                this.miFrench = ((System.Windows.Controls.MenuItem)(target));
                this.miFrench.Checked += new System.Windows.RoutedEventHandler(this.miFrench_Checked);
                return;
            case 41:
                this.miPortuguese = ((System.Windows.Controls.MenuItem)(target));
                this.miPortuguese.Checked += new System.Windows.RoutedEventHandler(this.miPortuguese_Checked);
                return;
            case 42:
                this.miItalian = ((System.Windows.Controls.MenuItem)(target));
                this.miItalian.Checked += new System.Windows.RoutedEventHandler(this.miItalian_Checked);
                return;
            case 43:
                this.miJapanese = ((System.Windows.Controls.MenuItem)(target));
                this.miJapanese.Checked += new System.Windows.RoutedEventHandler(this.miJapanese_Checked);
                return;
            case 44:
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.LanguageMenuItem_Click);
                return;
            case 45:
                this.miMaterialNormal = ((System.Windows.Controls.MenuItem)(target));
                this.miMaterialNormal.Checked += new System.Windows.RoutedEventHandler(this.miMaterialNormal_Checked);
                return;
            case 46:
                this.miMaterialNatural = ((System.Windows.Controls.MenuItem)(target));
                this.miMaterialNatural.Checked += new System.Windows.RoutedEventHandler(this.miMaterialNatural_Checked);
                return;
            case 47:
                this.miMaterialVivid = ((System.Windows.Controls.MenuItem)(target));
                this.miMaterialVivid.Checked += new System.Windows.RoutedEventHandler(this.miMaterialVivid_Checked);
                return;
            case 48:
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MaterialMenuItem_Click);
                return;
            case 49:
                this.menu_logout = ((System.Windows.Controls.MenuItem)(target));
                this.menu_logout.Click += new System.Windows.RoutedEventHandler(this.menu_logout_Click);
                return;
            case 50:
                this.mnuHelpAbout = ((System.Windows.Controls.MenuItem)(target));
                this.mnuHelpAbout.Click += new System.Windows.RoutedEventHandler(this.mnuHelpAbout_Click);
                return;
            case 51:
                this.mnuExit = ((System.Windows.Controls.MenuItem)(target));
                this.mnuExit.Click += new System.Windows.RoutedEventHandler(this.mnuExit_Click);
                return;
            case 52:
                this.btn_Photo = ((System.Windows.Controls.Button)(target));
                return;
            case 53:
                this.btnSummary = ((System.Windows.Controls.Button)(target));
                return;
            case 54:
                this.btnBackList = ((System.Windows.Controls.Button)(target));
                this.btnBackList.Click += new System.Windows.RoutedEventHandler(this.Button_Click);
                return;
            }
            this._contentLoaded = true;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            if (connectionId == 27) {
                System.Windows.EventSetter eventSetter = new System.Windows.EventSetter();
                eventSetter.Event = System.Windows.Controls.MenuItem.ClickEvent;
                eventSetter.Handler = new System.Windows.RoutedEventHandler(this.StyleMenuItem_Click);
                ((System.Windows.Style)(target)).Setters.Add(eventSetter);
            }
        }

        #pragma warning restore 1591
    }
}
