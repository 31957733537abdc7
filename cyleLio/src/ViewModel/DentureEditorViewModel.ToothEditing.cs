/*
 * Handles tooth editing in the denture editor's 3D viewport (hover highlighting, click selection
 * and right-click hit testing) and holds the IPR option flags. BeginEditTooth attaches three mouse
 * handlers to the active viewport layout, and EndEditTooth detaches them, resets tooth materials
 * and clears the selection, so the two are meant to be paired on the same layout. Mouse-down
 * records when the left button was pressed, and mouse-up treats a release within 500 ms as a click
 * that selects or clears a tooth. Mouse-move recolors the tooth under the cursor and remembers it
 * in hoveredTooth, so the next move can restore its material. Edits to the doctor's final step
 * trigger a difficulty recalculation through CalculatorFaceTooth.
 */
using devDept.Graphics;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Helpers;
using cyleLio.Manipulation;
using cyleLio.Model;
using cyleLio.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;

namespace cyleLio.ViewModel
{
	public partial class DentureEditorViewModel : DentureViewerViewModel
	{
		/// <summary>
		/// The setter raises a notification only when a different collection instance is assigned;
		/// changes inside the existing collection are not reported through this property.
		/// </summary>
		public ObservableCollection<ToothMovementDifficultyInfo> ToothMovementDifficulties
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.toothMovementDifficulties;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.toothMovementDifficulties != value)
				{
					this.toothMovementDifficulties = value;
					base.OnPropertyChanged("ToothMovementDifficulties");
				}
			}
		}

		/// <summary>
		/// Assigning a new value makes every IPR site visible. IsAutoEnabledVisible is raised
		/// whenever the resulting value is true, even when it did not change.
		/// </summary>
		public bool AutoAdjust
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.autoAdjust;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.autoAdjust != value)
				{
					this.autoAdjust = value;
					foreach (IPRSiteInfo iprsiteInfo in this.IPRSpaceManager.IPRSiteInfos)
					{
						iprsiteInfo.Visible = true;
					}
				}
				if (this.AutoAdjust)
				{
					base.OnPropertyChanged("IsAutoEnabledVisible");
				}
			}
		}

		/// <summary>
		/// Raises IsKeepCurrentVisible only when the value actually changes.
		/// </summary>
		public bool KeepCurrent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.keepCurrent;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.keepCurrent != value)
				{
					this.keepCurrent = value;
					base.OnPropertyChanged("IsKeepCurrentVisible");
				}
			}
		}

		/// <summary>
		/// Mirrors AutoAdjust: a change hides every IPR site, and IsNoIPRVisible is raised whenever
		/// the value ends up true.
		/// </summary>
		public bool NoIPR
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.noIPR;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.noIPR != value)
				{
					this.noIPR = value;
					foreach (IPRSiteInfo iprsiteInfo in this.IPRSpaceManager.IPRSiteInfos)
					{
						iprsiteInfo.Visible = false;
					}
				}
				if (this.NoIPR)
				{
					base.OnPropertyChanged("IsNoIPRVisible");
				}
			}
		}

		/// <summary>
		/// Resets the base view settings first, then refreshes the final-step dentures through
		/// Toggle3DControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ResetViewSettings()
		{
			base.ResetViewSettings();
			this.Toggle3DControls(false);
		}

		/// <summary>
		/// Subscribes to dent and IPR edits of the new step so that later edits recompute
		/// difficulty. CalculatorFaceTooth is called even when step is null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDoctorFinalStepChanged(DentalTreatmentStep step)
		{
			base.OnDoctorFinalStepChanged(step);
			if (step != null)
			{
				step.DentModified += this.OnDoctorFinalStepDentModified;
				step.IPRModified += this.OnDoctorFinalStepIPRModified;
			}
			this.CalculatorFaceTooth(step);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnStepChanged(StepBase oldStep, StepBase newStep)
		{
			base.OnStepChanged(oldStep, newStep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDoctorFinalStepDentModified(object sender, DentModifiedEventArgs e)
		{
			try
			{
				// Difficulty is recalculated after every change of the final step.
				this.CalculatorFaceTooth(this.DoctorFinalStep);
			}
			catch (Exception ex)
			{
				// The error is logged and then rethrown, so it reaches whatever raised
				// DentModified.
				Debug.Assert(false);
				Helper.Log(ex.Message, ex.StackTrace);
				throw ex;
			}
		}

		/// <summary>
		/// Takes no action; it is the target of the IPRModified subscription made in
		/// OnDoctorFinalStepChanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDoctorFinalStepIPRModified(object sender, IPRModifiedEventArgs e)
		{
		}

		/// <summary>
		/// Returns early when no plan is loaded. Otherwise it refreshes all dentures of the
		/// doctor's final step, and the on argument does not change what happens.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected internal void Toggle3DControls(bool on)
		{
			if (this.Plan == null)
			{
				return;
			}
			this.RefreshDoctorFinalStepAllDenture();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected internal override void ReToggleSettings()
		{
			base.ReToggleSettings();
			// Reapplies the 3D control state, then, only when editing is allowed, re-enters the
			// mode for the current category. Any other category leaves no editing mode started.
			this.Toggle3DControls(this.Is3DControlsOn);
			if (!this.IsEditable)
			{
				return;
			}
			switch (this.EditingCategory)
			{
			case EditingCategory.Tooth:
				this.BeginEditTooth();
				return;
			case EditingCategory.Arch:
				this.BeginEditArch();
				return;
			case EditingCategory.IPR:
				this.BeginEditIPR();
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected internal void BeginEditTooth()
		{
			// Nothing is attached when no viewport layout is active.
			if (this.ActiveViewportLayout != null)
			{
				this.ToothEditingTipVisibility = Visibility.Visible;
				this.ActiveViewportLayout.MouseMove += this.OnToothEditMouseMove;
				this.ActiveViewportLayout.MouseDown += this.OnToothEditMouseDown;
				this.ActiveViewportLayout.MouseUp += this.OnToothEditMouseUp;
				// Entering tooth editing while in transverse rotation mode switches to the default
				// manipulator.
				if (this.ToothManipulatingMode == ToothManipulatorType.RotationTransverse)
				{
					this.ApplyDefaultToothManipulator();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected internal void EndEditTooth()
		{
			// Stops any ongoing manipulation before detaching. Event removal only affects the
			// layout it is called on, so this must be the same layout BeginEditTooth attached to.
			this.EndManipulatingTooth();
			this.ActiveViewportLayout.MouseMove -= this.OnToothEditMouseMove;
			this.ActiveViewportLayout.MouseDown -= this.OnToothEditMouseDown;
			this.ActiveViewportLayout.MouseUp -= this.OnToothEditMouseUp;
			this.SetToothMaterialNamesToDefault(this.IsOcclusOn);
			this.SelectedTooth = null;
			this.ToothEditingTipVisibility = Visibility.Collapsed;
			// Forces a redraw so the restored default materials appear.
			this.ActiveViewportLayout.Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnToothEditMouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (this.Is3DControlsOn)
				{
					// The press time is recorded only when no manipulator exists or the event is
					// still unhandled, so presses consumed by a manipulator never start a click.
					if (this.manipulate == null || !e.Handled)
					{
						if (e.LeftButton == MouseButtonState.Pressed)
						{
							this.leftButtonPressTime = DateTime.Now;
						}
					}
				}
			}
			catch (WebException ex)
			{
				Debug.Assert(false);
				Helper.WebExceptionHandle(ex);
			}
			catch (Exception ex2)
			{
				Debug.Assert(false);
				Helper.ExceptionHandle(ex2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnToothEditMouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (this.Is3DControlsOn)
				{
					// Hover feedback runs only while the left button is up, so dragging does not
					// change highlights.
					if (e.LeftButton != MouseButtonState.Pressed)
					{
						int entityUnderMouseCursor = this.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(this.ActiveViewportLayout)), true);
						// Discards hit results that fall outside the entity list, including the
						// negative result for empty space.
						if (entityUnderMouseCursor >= 0 && entityUnderMouseCursor < this.ActiveViewportLayout.Entities.Count)
						{
							ToothBlockReference toothBlockReference = this.ActiveViewportLayout.Entities[entityUnderMouseCursor] as ToothBlockReference;
							// Pontics are skipped entirely, leaving the hover state as it was.
							if (!(toothBlockReference != null) || !(toothBlockReference.EntityRefed is Pontic))
							{
								// The reference list is built lazily on the first hover and then
								// reused; SetToothMaterialNamesToDefault does nothing until it
								// exists.
								if (this.toothBlockReferenceList == null)
								{
									this.toothBlockReferenceList = this.ActiveViewportLayout.ToothBlockReferenceList();
								}
								// The cursor is over something that cannot be edited: not a tooth,
								// unmovable, locked, or carrying EntityData. The previously
								// hovered tooth is restored, and the hit reference gets bracket
								// material.
								if (toothBlockReference == null || toothBlockReference.IsUnmovable || toothBlockReference.IsLocked || toothBlockReference.EntityData != null)
								{
									if (this.hoveredTooth != null)
									{
										// SingleOrDefault throws if more than one reference
										// matches; that exception is caught by the handlers below.
										ToothBlockReference toothBlockReference2 = this.toothBlockReferenceList.Where(new Func<ToothBlockReference, bool>(this.IsReferenceOfCurrentTooth)).SingleOrDefault();
										if (toothBlockReference2 != null)
										{
											if (this.SelectedTooth != null)
											{
												if (this.hoveredTooth.Id == this.SelectedTooth.Id)
												{
													this.SetToothMaterialName(toothBlockReference2, this.IsOcclusOn ? Helper.ToothDefault_Alpha_Selected : Helper.ToothDefault_Selected);
												}
												else
												{
													this.SetToothMaterialName(toothBlockReference2, this.IsOcclusOn ? Helper.ToothDefault_Alpha_ExceptSelected : Helper.ToothDefault_ExceptSelected);
												}
											}
											else
											{
												this.SetToothMaterialName(toothBlockReference2, this.IsOcclusOn);
											}
											// hoveredTooth is cleared only when its reference was
											// found.
											this.hoveredTooth = null;
										}
									}
									if (toothBlockReference != null)
									{
										this.SetToothMaterialName(toothBlockReference, this.IsOcclusOn ? Helper.Bracket_Alpha_Normal : Helper.Bracket_Normal);
									}
								}
								else
								{
									// The reference of the previously hovered tooth, looked up
									// only when there is one.
									ToothBlockReference toothBlockReference3 = (this.hoveredTooth == null) ? null : this.toothBlockReferenceList.Where(new Func<ToothBlockReference, bool>(this.IsReferenceOfCurrentToothAlt)).SingleOrDefault();
									// With no selection, moving from tooth A to tooth B restores
									// A's default material but does not yet highlight B. Because
									// hoveredTooth becomes B, the next move over B takes the else
									// branch and applies the hover material.
									if (this.SelectedTooth == null)
									{
										if (this.hoveredTooth != null && this.hoveredTooth.Id != toothBlockReference.EntityRefed.Id)
										{
											if (toothBlockReference3 != null)
											{
												this.SetToothMaterialName(toothBlockReference3, this.IsOcclusOn);
											}
										}
										else
										{
											this.SetToothMaterialName(toothBlockReference, this.IsOcclusOn ? Helper.ToothHover_Alpha_Normal : Helper.ToothHover_Normal);
										}
									}
									else
									{
										// With a selection, the previously hovered reference
										// returns to its plain default if it was the selected
										// tooth, and to the except-selected material otherwise.
										if (this.hoveredTooth != null && this.SelectedTooth.Id == this.hoveredTooth.Id)
										{
											if (toothBlockReference3 != null)
											{
												this.SetToothMaterialName(toothBlockReference3, this.IsOcclusOn);
											}
										}
										else if (this.hoveredTooth != null && toothBlockReference3 != null)
										{
											this.SetToothMaterialName(toothBlockReference3, this.IsOcclusOn ? Helper.ToothDefault_Alpha_ExceptSelected : Helper.ToothDefault_ExceptSelected);
										}
										// The reference under the cursor gets the selected-hover
										// material if it is the selected tooth, otherwise the
										// plain upper or lower default.
										this.SetToothMaterialName(toothBlockReference, (toothBlockReference.EntityRefed.Id == this.SelectedTooth.Id) ? (this.IsOcclusOn ? Helper.ToothHover_Alpha_Selected : Helper.ToothHover_Selected) : (this.IsOcclusOn ? ((toothBlockReference.EntityRefed.Location == DentalUpperLowerKind.Upper) ? Helper.ToothDefault_Upper_Alpha_Normal : Helper.ToothDefault_Lower_Alpha_Normal) : ((toothBlockReference.EntityRefed.Location == DentalUpperLowerKind.Upper) ? Helper.ToothDefault_Upper_Normal : Helper.ToothDefault_Lower_Normal)));
									}
									this.hoveredTooth = toothBlockReference.EntityRefed;
								}
							}
						}
					}
				}
			}
			catch (WebException ex)
			{
				Debug.Assert(false);
				Helper.WebExceptionHandle(ex);
			}
			catch (Exception ex2)
			{
				Debug.Assert(false);
				Helper.ExceptionHandle(ex2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnToothEditMouseUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (this.Is3DControlsOn)
				{
					if (this.manipulate == null || !e.Handled)
					{
						if (e.LeftButton == MouseButtonState.Released)
						{
							// A click is a release within 500 ms of the recorded press. For
							// example, releasing at 300 ms selects; releasing at 800 ms is treated
							// as a drag and leaves the selection unchanged.
							if ((DateTime.Now - this.leftButtonPressTime).TotalMilliseconds < 500.0)
							{
								int entityUnderMouseCursor = this.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(this.ActiveViewportLayout)), true);
								// Clicking empty space clears the selection and restores defaults,
								// while clicking a non-editable reference returns with the
								// selection untouched.
								if (entityUnderMouseCursor > -1)
								{
									ToothBlockReference toothBlockReference = this.ActiveViewportLayout.Entities[entityUnderMouseCursor] as ToothBlockReference;
									if (toothBlockReference == null || toothBlockReference.IsUnmovable || toothBlockReference.IsLocked || toothBlockReference.EntityData != null)
									{
										return;
									}
									ToothBase entityRefed = toothBlockReference.EntityRefed;
									this.SelectedTooth = ((entityRefed == null) ? null : entityRefed);
									// The clicked tooth gets hover material and every other tooth
									// gets the except-selected material.
									this.HighlightSelected(toothBlockReference.EntityRefed.Id, this.IsOcclusOn ? Helper.ToothHover_Alpha_Normal : Helper.ToothHover_Normal, this.IsOcclusOn ? Helper.ToothDefault_Alpha_ExceptSelected : Helper.ToothDefault_ExceptSelected);
								}
								else
								{
									this.SelectedTooth = null;
									this.SetToothMaterialNamesToDefault(this.IsOcclusOn);
								}
							}
						}
						// This check is independent of the left-button branch. Any release while
						// the right button is up, including a left click, updates
						// IsToothUnderMouse.
						if (e.RightButton == MouseButtonState.Released)
						{
							int entityUnderMouseCursor2 = this.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(this.ActiveViewportLayout)), true);
							if (entityUnderMouseCursor2 >= 0)
							{
								ToothBlockReference toothBlockReference2 = this.ActiveViewportLayout.Entities[entityUnderMouseCursor2] as ToothBlockReference;
								if (toothBlockReference2 != null)
								{
									// References tagged with Helper.EntityDataSuper report that no
									// tooth is under the mouse.
									if (toothBlockReference2.EntityData != null && toothBlockReference2.EntityData.Equals(Helper.EntityDataSuper))
									{
										this.IsToothUnderMouse = false;
										return;
									}
									// The tooth is taken from the first entity of the reference's
									// block definition rather than from EntityRefed.
									// ToothIdUnderMouse is empty when that entity is not a
									// ToothBase.
									ToothBase toothBase = (entityUnderMouseCursor2 >= 0) ? (this.ActiveViewportLayout.Blocks[toothBlockReference2.BlockName].Entities[0] as ToothBase) : null;
									this.IsToothUnderMouse = (toothBase != null);
									this.ToothIdUnderMouse = ((toothBase == null) ? string.Empty : toothBase.Id);
								}
								else
								{
									this.IsToothUnderMouse = false;
								}
							}
							else
							{
								this.IsToothUnderMouse = false;
							}
						}
					}
				}
			}
			catch (WebException ex)
			{
				Debug.Assert(false);
				Helper.WebExceptionHandle(ex);
			}
			catch (Exception ex2)
			{
				Debug.Assert(false);
				Helper.ExceptionHandle(ex2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetToothMaterialNamesToDefault(bool Occlus)
		{
			// Does nothing before the first hover has built the reference list.
			if (this.toothBlockReferenceList == null)
			{
				return;
			}
			foreach (ToothBlockReference toothBlockReference in this.toothBlockReferenceList)
			{
				// Locked references and pontics keep their current materials.
				if (!toothBlockReference.IsLocked && !(toothBlockReference.EntityRefed is Pontic))
				{
					string materialName;
					if (!Occlus)
					{
						materialName = ((toothBlockReference.EntityRefed.Location == DentalUpperLowerKind.Upper) ? Helper.ToothDefault_Upper_Normal : Helper.ToothDefault_Lower_Normal);
					}
					else
					{
						materialName = ((toothBlockReference.EntityRefed.Location == DentalUpperLowerKind.Upper) ? Helper.ToothDefault_Upper_Alpha_Normal : Helper.ToothDefault_Lower_Alpha_Normal);
					}
					toothBlockReference.EntityRefed.MaterialName = materialName;
					// Teeth with a new surface take the color on their first beautify-surface
					// entry, if any; the others take it on SurTooth when it is present.
					if (toothBlockReference.EntityRefed.IsNewSurface)
					{
						if (toothBlockReference.BeautifySurfaceTooth.Count > 0)
						{
							toothBlockReference.BeautifySurfaceTooth[0].MaterialName = materialName;
						}
					}
					else if (toothBlockReference.SurTooth != null)
					{
						toothBlockReference.SurTooth.MaterialName = materialName;
					}
				}
				this.EndManipulatingTooth();
			}
		}
	}
}
