// The accordion's Android registrations: its renderer and the dependency service the Forms side calls.
[assembly: Xamarin.Forms.ExportRenderer(typeof(Syncfusion.XForms.Accordion.SfAccordion), typeof(Syncfusion.XForms.Android.Accordion.AccordionRenderer))]
[assembly: Xamarin.Forms.Dependency(typeof(Syncfusion.XForms.Android.Accordion.AccordionDependencyService))]
