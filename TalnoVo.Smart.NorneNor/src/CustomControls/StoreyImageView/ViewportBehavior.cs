/*
 * Keeps the children of a gesture-enabled AbsoluteLayout in step with an observable collection of
 * visual items. When attached, the behavior takes the layout's BindingContext so that a
 * VisualItems binding can resolve. Each new collection is then turned into views through the
 * nested factory, which picks a view class by the item's interface and binds it one-way to the
 * item. Later collection changes add views at the item's index, remove views whose ID matches a
 * removed item, and rebuild on reset. VisualItems should change only while the behavior is
 * attached, because the property hooks and the change handler both work on the stored layout.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using TalnoVo.Smart.NorneNor.VisualItems;
using Xamarin.Forms;
using AbsoluteLayout = MR.Gestures.AbsoluteLayout;

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
	public class ViewportBehavior : Behavior<AbsoluteLayout>
	{
		/// <summary>
		/// No default value is given, so VisualItems is null until it is set or bound, and the
		/// hooks check for null before subscribing or iterating.
		/// </summary>
		public static readonly BindableProperty VisualItemsProperty = BindableProperty.Create(
			nameof(VisualItems),
			typeof(ObservableCollection<IVisualItem>),
			typeof(ViewportBehavior));

		/// <summary>
		/// Set in OnAttachedTo and cleared in OnDetachingFrom; every view insertion and removal
		/// goes through this layout.
		/// </summary>
		private AbsoluteLayout _layoutControl;

		public ObservableCollection<IVisualItem> VisualItems
		{
			get => (ObservableCollection<IVisualItem>) GetValue(VisualItemsProperty);
			set => SetValue(VisualItemsProperty, value);
		}

		/// <summary>
		/// Runs before the new value is stored, so VisualItems is still the old collection here and
		/// its handler and views can be removed before the swap.
		/// </summary>
		protected override void OnPropertyChanging(string propertyName = null)
		{
			base.OnPropertyChanging(propertyName);
			if (propertyName == nameof(VisualItems) && VisualItems != null)
			{
				VisualItems.CollectionChanged -= VisualItemCollectionOnCollectionChanged;
				// Clear empties every child of the layout, not only the views made from the old
				// collection.
				_layoutControl.Children.Clear();
			}
		}

		/// <summary>
		/// The views of the previous collection are gone by now; the new collection's items are
		/// added in its order.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(VisualItems))
			{
				if (VisualItems != null)
				{
					// Items are added in collection order, so their views end up in the same
					// relative order.
					foreach (var visualItem in VisualItems)
					{
						AddVisualItem(visualItem);
					}
				}

				if (VisualItems != null)
					VisualItems.CollectionChanged += VisualItemCollectionOnCollectionChanged;
			}
		}

		private void AddVisualItem(IVisualItem aVisualItem)
		{
			var visualItemView = VisualItemViewFactory.CreateVisualItemView(aVisualItem);
			if (visualItemView != null)
			{
				// The item's collection index is clamped to the child count, because items without
				// a view leave no child behind. Example: in the collection [A, B, C], B got no
				// view, so the layout holds only A's view (count 1); C's index 2 becomes 1, and C
				// lands right after A.
				var targetIndex = Math.Min(VisualItems.IndexOf(aVisualItem), _layoutControl.Children.Count);
				// None makes the LayoutBounds bound in SetCommonBindings absolute positions and
				// sizes rather than proportions of the layout.
				AbsoluteLayout.SetLayoutFlags(visualItemView, AbsoluteLayoutFlags.None);
				_layoutControl.Children.Insert(targetIndex, visualItemView);
			}
		}

		private void VisualItemCollectionOnCollectionChanged(object aSender,
			NotifyCollectionChangedEventArgs aNotifyCollectionChangedEventArgs)
		{
			var collectionAction = aNotifyCollectionChangedEventArgs.Action;
			switch (collectionAction)
			{
				case NotifyCollectionChangedAction.Add:
					// OfType skips entries that are not IVisualItem; each added item gets a view
					// at its own collection index.
					foreach (var visualItem in aNotifyCollectionChangedEventArgs.NewItems.OfType<IVisualItem>())
					{
						AddVisualItem(visualItem);
					}

					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					foreach (var visualItem in aNotifyCollectionChangedEventArgs.OldItems.OfType<IVisualItem>())
					{
						// Views are found by the ID set from DataItemId in SetCommonBindings. Only
						// the first matching view is removed for each old item, and an item that
						// never got a view matches nothing.
						var visualItemView = _layoutControl.Children.OfType<VisualItemView>().FirstOrDefault(viv => viv.ID == visualItem.DataItemId);
						if (visualItemView != null)
						{
							_layoutControl.Children.Remove(visualItemView);
						}
					}

					// A replaced item's view gives way to one of the new item.
					if (collectionAction == NotifyCollectionChangedAction.Replace)
						goto case NotifyCollectionChangedAction.Add;
					break;
				case NotifyCollectionChangedAction.Move:
					// ignore, currently not applicable logically
					break;
				case NotifyCollectionChangedAction.Reset:
					// A cleared collection takes all views with it.
					_layoutControl.Children.Clear();
					// Rebuilds from what the collection holds after the reset, which for a cleared
					// collection is nothing.
					foreach (var visualItem in VisualItems)
					{
						AddVisualItem(visualItem);
					}

					break;
				default:
					// Thrown for any action value outside the five handled above.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The behavior's own BindingContext is not inherited from the layout, so it is copied on
		/// every change of the layout's context. Attached again, it follows its collection again.
		/// </summary>
		protected override void OnAttachedTo(AbsoluteLayout aControl)
		{
			_layoutControl = aControl;
			_layoutControl.BindingContextChanged += OnBindingContextChanged;
			// Only the change handler is hooked here; views for items already in the collection
			// come from OnPropertyChanged when the value is set.
			if (VisualItems != null)
				VisualItems.CollectionChanged += VisualItemCollectionOnCollectionChanged;
		}

		private void OnBindingContextChanged(object sender, EventArgs e)
		{
			// Forwards the layout's event to the override below, which copies the context.
			OnBindingContextChanged();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Assigning the context lets a VisualItems binding resolve against the layout's
			// context. When the bound collection differs from the current one, that runs the
			// changing and changed hooks above.
			BindingContext = _layoutControl.BindingContext;
		}

		protected override void OnDetachingFrom(AbsoluteLayout aControl)
		{
			// The collection's handler goes first, so no change reaches the cleared layout.
			if (VisualItems != null)
				VisualItems.CollectionChanged -= VisualItemCollectionOnCollectionChanged;
			_layoutControl = null;
			aControl.BindingContextChanged -= OnBindingContextChanged;
		}

		/// <summary>
		/// Maps an item to a view by the first interface it implements, checked in the order room,
		/// manifold, underlay, link. An item that matches none gives null, and AddVisualItem then
		/// adds nothing.
		/// </summary>
		private static class VisualItemViewFactory
		{
			public static VisualItemView CreateVisualItemView(IVisualItem aVisualItem)
			{
				VisualItemView visualItemView = null;

				if (aVisualItem is IRoomVI roomVI)
				{
					visualItemView = CreateRoom(roomVI);
				}
				else if (aVisualItem is IManifoldVI manifoldVI)
				{
					visualItemView = CreateManifold(manifoldVI);
				}
				else if (aVisualItem is IUnderlayVI underlayVI)
				{
					visualItemView = CreateUnderlay(underlayVI);
				}
				else if (aVisualItem is IRoomManifoldLinkVI roomManifoldLinkVI)
				{
					visualItemView = CreateRoomManifoldLink(roomManifoldLinkVI);
				}

				return visualItemView;
			}

			/// <summary>
			/// The ID feeds the removal lookup in the change handler. The item becomes the view's
			/// BindingContext, so every path bound here and in the Create methods resolves against
			/// the item, one-way from item to view.
			/// </summary>
			private static void SetCommonBindings(IVisualItem aVisualItem, VisualItemView aVisualItemView)
			{
				aVisualItemView.ID = aVisualItem.DataItemId;
				aVisualItemView.BindingContext = aVisualItem;

				aVisualItemView.SetBinding(AbsoluteLayout.LayoutBoundsProperty, nameof(IVisualItem.LayoutBounds),
					BindingMode.OneWay);
				aVisualItemView.SetBinding(VisualElement.TranslationXProperty, nameof(IVisualItem.ViewTranslationX),
					BindingMode.OneWay);
				aVisualItemView.SetBinding(VisualElement.TranslationYProperty, nameof(IVisualItem.ViewTranslationY),
					BindingMode.OneWay);
				aVisualItemView.SetBinding(VisualElement.ScaleProperty, nameof(IVisualItem.ViewScale),
					BindingMode.OneWay);
				aVisualItemView.SetBinding(VisualItemView.IsResultUpToDateProperty, nameof(IVisualItem.IsResultUpToDate),
					BindingMode.OneWay);

				// Both colours are transparent, so the view itself paints no fill over the views
				// beneath it.
				aVisualItemView.BackgroundColor = Color.Transparent;
				aVisualItemView.Color = Color.Transparent;
			}

			private static RoomView CreateRoom(IRoomVI aRoomVI)
			{
				var roomView = new RoomView();
				SetCommonBindings(aRoomVI, roomView);

				roomView.SetBinding(RoomView.RadiusProperty, nameof(IRoomVI.Radius), BindingMode.OneWay);
				roomView.SetBinding(RoomView.RadiusSelectedProperty, nameof(IRoomVI.RadiusSelected), BindingMode.OneWay);
				// No mode is given here, so this binding uses the default mode of
				// RoomView.IsSelectedProperty, unlike the one-way bindings around it.
				roomView.SetBinding(RoomView.IsSelectedProperty, nameof(IRoomVI.IsSelected));
				roomView.SetBinding(RoomView.NameProperty, nameof(IRoomVI.Name), BindingMode.OneWay);
				// String paths are resolved at run time against the item's actual type, so they
				// must match property names there.
				roomView.SetBinding(RoomView.AreaProperty, "Area", BindingMode.OneWay);
				roomView.SetBinding(RoomView.HasNonZeroAreaProperty, "HasNonZeroArea", BindingMode.OneWay);
				roomView.SetBinding(RoomView.PGCountProperty, "PGCount", BindingMode.OneWay);
				roomView.SetBinding(RoomView.AreaUnitProperty, "AreaUnit", BindingMode.OneWay);
				roomView.SetBinding(RoomView.PipeSpacingProperty, "PipeSpacing", BindingMode.OneWay);
				roomView.SetBinding(RoomView.FillColorProperty, nameof(IRoomVI.FillColor), BindingMode.OneWay);

				roomView.SetBinding(RoomView.StrokeColorProperty, nameof(IRoomVI.StrokeColor), BindingMode.OneWay);
				roomView.SetBinding(RoomView.StrokeWidthProperty, nameof(IRoomVI.StrokeWidth), BindingMode.OneWay);
				roomView.SetBinding(RoomView.IconProperty, nameof(IRoomVI.Icon), BindingMode.OneWay);

				return roomView;
			}

			private static ManifoldView CreateManifold(IManifoldVI aManifoldVI)
			{
				var manifoldView = new ManifoldView();
				SetCommonBindings(aManifoldVI, manifoldView);
				manifoldView.SetBinding(ManifoldView.HeightWithoutLabelProperty, nameof(IManifoldVI.WorldHeightWithoutLabel),
					BindingMode.OneWay);
				manifoldView.SetBinding(ManifoldView.NameProperty, nameof(IManifoldVI.Name), BindingMode.OneWay);
				manifoldView.SetBinding(ManifoldView.LowerBeamFillColorProperty,
					nameof(IManifoldVI.LowerBeamFillColor), BindingMode.OneWay);
				manifoldView.SetBinding(ManifoldView.LowerBeamStrokeColorProperty,
					nameof(IManifoldVI.LowerBeamStrokeColor), BindingMode.OneWay);
				manifoldView.SetBinding(ManifoldView.UpperBeamFillColorProperty,
					nameof(IManifoldVI.UpperBeamFillColor), BindingMode.OneWay);
				manifoldView.SetBinding(ManifoldView.UpperBeamStrokeColorProperty,
					nameof(IManifoldVI.UpperBeamStrokeColor), BindingMode.OneWay);
				manifoldView.SetBinding(ManifoldView.StrokeWidthProperty, nameof(IManifoldVI.StrokeWidth),
					BindingMode.OneWay);

				return manifoldView;
			}

			private static RoomManifoldLinkView CreateRoomManifoldLink(IRoomManifoldLinkVI aRoomManifoldLinkVI)
			{
				var roomManifoldLinkView = new RoomManifoldLinkView();
				SetCommonBindings(aRoomManifoldLinkVI, roomManifoldLinkView);
				// nameof only supplies the path text, here StrokeColor and StrokeWidth, which are
				// looked up on the link item itself.
				roomManifoldLinkView.SetBinding(RoomManifoldLinkView.StrokeColorProperty,
					nameof(IRoomVI.StrokeColor), BindingMode.OneWay);
				roomManifoldLinkView.SetBinding(RoomManifoldLinkView.StrokeWidthProperty,
					nameof(IRoomVI.StrokeWidth), BindingMode.OneWay);
				roomManifoldLinkView.SetBinding(RoomManifoldLinkView.IsReverseDiagonalProperty,
					nameof(IRoomManifoldLinkVI.IsReverseDiagonal), BindingMode.OneWay);

				return roomManifoldLinkView;
			}

			private static UnderlayView CreateUnderlay(IUnderlayVI aUnderlayVI)
			{
				var underlayView = new UnderlayView();
				SetCommonBindings(aUnderlayVI, underlayView);

				// The underlay picture reaches the view as raw bytes bound from the item.
				underlayView.SetBinding(UnderlayView.UnderlayImageBytesProperty,
					nameof(IUnderlayVI.UnderlayImageBytes), BindingMode.OneWay);

				return underlayView;
			}
		}
	}
}
