using TMPro;
using UnityEngine;

namespace BeastBreaker.Resources
{
    /// <summary>
    /// Shows a resource's amount and follows every change of it.
    /// </summary>
    public class ResourceLabelView : MonoBehaviour
    {
        [SerializeField] private TMP_Text text;

        private Resource resource;

        public void SetResource(Resource resource)
        {
            this.resource = resource;
            resource.onChange += Refresh;
            Refresh();
        }

        private void Refresh()
        {
            text.text = resource.amount.ToString();
        }
    }
}
