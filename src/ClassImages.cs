using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher
{
    // An image embedded in this assembly, named NewTeacher.FImages.<file>.
    [ContentProperty(nameof(source))]
    public class ClassImages : IMarkupExtension
    {
        public string source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) => ImageSource.FromResource(source, typeof(ClassImages).Assembly);
    }
}
