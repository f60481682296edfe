namespace Pelnolia.VPSystem.VPManagement.OutputManagement
{
    /// <summary>
    /// Class provides a context filter for error messages.
    /// </summary>
    public class VPContextFilter
    {
        /// <summary>
        /// Gets or sets the name of the context filter
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the template name of the context filter
        /// </summary>
        public string TemplateName { get; set; }
        /// <summary>
        /// Gets or sets the imagesource of the context filter
        /// </summary>
        public string ImageSource { get; set; }
        /// <summary>
        /// Gets or sets whether the context filter is selected or not
        /// </summary>
        public bool IsAll { get; set; }

        /// <summary>
        /// Used in constructor to initialize all members correctly
        /// </summary>
        /// <param name="name">Name of the context filter</param>
        /// <param name="template">Template name of the context filter</param>
        /// <param name="imageSource">Imagesource of the context filter</param>
        public VPContextFilter(string name, string template, string imageSource)
        {
            // Leaves IsAll at false.
            Name = name;
            TemplateName = template;
            ImageSource = imageSource;
        }
    }
}
