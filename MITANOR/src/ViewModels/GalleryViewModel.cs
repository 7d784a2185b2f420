/*
 * For one case and image type, builds the gallery's list of pairs, each image's id with its stored
 * miniature, and then marks the model as loaded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MITANOR.DAOs;
using MITANOR.Entities;
using MITANOR.Models;
using MITANOR.Mvvm;

namespace MITANOR.ViewModels
{
    class GalleryViewModel : BaseMITANORViewModel<GalleryModel>
    {
        public int IdCase
        {
            get { return Model.IdCase; }
            set { Model.IdCase = value; }
        }

        public string ImgType
        {
            get { return Model.ImgType; }
            set { Model.ImgType = value; }
        }

        public override async Task UpdateModel()
        {
            // The database query and the file reads run on a worker thread, and Loaded is set only
            // after they finish; a missing miniature leaves null in its pair.
            await Task.Run(() =>
            {
                Model.Images = DataBase.Instance.GetImageItemsByType(IdCase, ImgType)
                    .Select(image => Tuple.Create(image.IdImage, ImageDAO.LoadMiniatureImage(image.IdImage)))
                    .ToList();
            });
            Model.Loaded = true;

            await base.UpdateModel();
        }
    }
}
