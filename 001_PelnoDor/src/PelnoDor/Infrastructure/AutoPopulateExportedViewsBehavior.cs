using System;
using System.ComponentModel.Composition;
using System.Linq;

using Microsoft.Practices.Prism.Regions;

namespace PelnoDor.Infrastructure
{
	/// <summary>
	/// Extender of UI behavior of UI-elements
	/// </summary>
	[Export(typeof(AutoPopulateExportedViewsBehavior))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class AutoPopulateExportedViewsBehavior : RegionBehavior, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Adds the registered views when the behavior is attached to a region
		/// </summary>
		protected override void OnAttach()
		{
			// Views are added both on attach and when imports are satisfied, so the region is
			// filled whichever happens first.
			AddRegisteredViews();
		}

		/// <summary>
		/// Adds the instance of <see cref="Lazy{Object, IViewRegionRegistration}"/>
		/// to target <see cref="Region" />.
		/// </summary>
		/// <remarks>
		/// We use lazy instantiation for performance reasons - this delays the creation of the controls and their viewmodels
		/// until they're actually pulled out and injected into the shell.
		///
		/// We use the Name property to make sure they land in the region they're supposed to.
		/// </remarks>
		public void OnImportsSatisfied()
		{
			// With AllowRecomposition this runs again when new views are exported, so views
			// exported later also reach an attached region.
			AddRegisteredViews();
		}

		private void AddRegisteredViews()
		{
			if (Region != null)
			{
				foreach (Lazy<Object, IViewRegionRegistration> viewRegistration in RegisteredViews)
				{
					// A registration whose RegionName matches no region is never created here.
					if (viewRegistration.Metadata.RegionName == Region.Name)
					{
						// Reading Value creates the view, and only for registrations that match
						// this region.
						var view = viewRegistration.Value;
						// Repeated calls from attach and recomposition must not add the same view
						// twice.
						if (!Region.Views.Contains(view))
							Region.Add(view);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets metadata describing a new view should be presented in aggregator
		/// </summary>
		[ImportMany(AllowRecomposition = true)]
		public Lazy<Object, IViewRegionRegistration>[] RegisteredViews { get; set; }
	}

	/// <summary>
	/// Exports a view into the Composite Application using metadata that contains information
	/// about the region it should be placed in.
	///
	/// This uses a named region; the views contained in the first parameter will end up in a panel
	/// with a matching Region.Name value in the shell view.
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ViewExportAttribute : ExportAttribute, IViewRegionRegistration
	{
		/// <summary>
		/// Exports the view using an type name of provided container
		/// </summary>
		public ViewExportAttribute()
			: base(typeof(Object))
		{
		}

		/// <summary>
		/// Exports the view using as a name of provided container
		/// </summary>
		/// <param name="viewName">The view name used as the export contract name.</param>
		public ViewExportAttribute(String viewName)
			: base(viewName, typeof(Object))
		{
		}

		/// <summary>
		/// Gets the name of the view, which is the export contract name.
		/// </summary>
		public String ViewName
		{
			get
			{
				// ViewName is the MEF contract name. With the parameterless constructor it comes
				// from typeof(Object), not from a view name.
				return ContractName;
			}
		}

		/// <summary>
		/// The name of the region into which the view will be injected
		/// </summary>
		public String RegionName { get; set; }
	}
}
