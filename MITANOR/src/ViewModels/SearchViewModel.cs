/*
 * Finds the stored cases whose title or any of whose tags holds the text, ignoring case, and opens
 * the page of the chosen case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MITANOR.DAOs;
using MITANOR.Entities;
using MITANOR.Interfaces;
using MITANOR.Views;
using Privoto.Xamarin.Mvvm;

namespace MITANOR.ViewModels
{
    class SearchViewModel : BaseViewModel, ISearchViewModel
    {
        public List<CaseItem> Search(string text)
        {
            return CaseDAO.GetCases()
                .Where(c => Holds(c.Title, text) || CaseItem.StringToArray(c.Tags).Any(tag => Holds(tag, text)))
                .ToList();
        }

        public Task OpenCase(int idCase)
        {
            return Navigation.PushAsync(new CaseView(idCase), false);
        }

        private static bool Holds(string value, string text)
        {
            // IndexOf finds an empty text at position 0, so an empty search returns every case.
            return value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
