/*
 * Drives the load, empty and error display for a page. Subclasses supply loadDataAsyncImpl,
 * IsEmptyResult and onLoadSuccess, and LoadDataAsync calls them in that order and routes the
 * outcome to the view. Marking data dirty defers a reload until the page is visible. Setting
 * IsDataDirty while the page shows reloads at once; otherwise OnAppearing picks the reload up.
 */
using Dallenor.Controls;
using Dallenor.Strings;
using System;
using System.Threading.Tasks;

namespace Dallenor.ViewModels
{
    /// <summary>
    /// Базовый класс ViewModel, которая получает данные и проставляет их в Layout.
    /// 
    /// Любая страница, которая загружает данные и показывает
    /// информацию о ходе загрузки данных, пустом результате или ошибке,
    /// должна наследоваться от этого класса.
    /// </summary>
    public abstract class BaseDataLoadVM<T>
    {
        protected IBaseView View { get; private set; }
        /// <summary>
        /// True until the first LoadDataAsync call; a dirty-data reload shows the loading indicator
        /// only if no load has run yet, and runs silently after that.
        /// </summary>
        private bool firstSync = true;
        private bool dialogOnError;

        public BaseDataLoadVM(IBaseView view, bool dialogOnError)
        {
            View = view;
            this.dialogOnError = dialogOnError;
        }

        private bool dirtyData;
        private bool viewVisible;

        public bool IsDataDirty
        {
            get
            {
                return dirtyData;
            }
            set
            {
                dirtyData = value;
                if (dirtyData)
                {
                    checkDirtyData();
                }
            }
        }

        /// <summary>
        /// Virtual so subclasses can change when a pending dirty reload may start; by default it
        /// may start only while the page is visible.
        /// </summary>
        protected virtual bool shouldRefreshDirtyData()
        {
            return viewVisible;
        }

        protected void checkDirtyData()
        {
            if(IsDataDirty && shouldRefreshDirtyData())
            {
                // Cleared before loading so one dirty mark triggers only one reload.
                IsDataDirty = false;
                LoadDataAsync(!firstSync);
            }
        }
        
        public virtual void OnAppearing()
        {
            viewVisible = true;
            checkDirtyData();
        }

        public void OnDisappearing()
        {
            viewVisible = false;
        }

        protected abstract bool IsEmptyResult(T result);
        protected abstract Task<T> loadDataAsyncImpl(bool silentUpdate);

        protected virtual string CustomEmptyContentString { get { return null; } }

        protected abstract void onLoadSuccess(T result);

        protected virtual void OnEmptyResult()
        {
            // на всякий случай, куча классов наследует данный класс, не хотим писать у каждого 
            // наследника свой класс отлова пустого результата
        }

        protected void showEmptyView()
        {
            var emptyContent = CustomEmptyContentString;
            if(emptyContent != null)
            {
                View.OnEmptyContent(emptyContent);
                return;
            }

            View.OnEmptyContent();
        }

        protected void hideAllMessages()
        {
            View.HideAllMesages();
        }

        /// <param name="silentUpdate">
        /// if true, load data without loading indicator and updating empty
        /// sections with message.
        /// </param>
        public async void LoadDataAsync(bool silentUpdate = false)
        {
            // The method is async void, so callers cannot await it; it catches every exception
            // from the load itself. The flag is set before awaiting, so any later dirty reload is
            // already silent.
            firstSync = false;
            var view = View;
            try
            {
                // A silent update skips the loading indicator and leaves existing messages in
                // place while it runs.
                if(!silentUpdate)
                {
                    view.HideAllMesages();
                    view.ShowLoading();
                }

                var result = await loadDataAsyncImpl(silentUpdate);

                if (!silentUpdate)
                {
                    view.HideLoading();
                }

                if (IsEmptyResult(result))
                {
                    OnEmptyResult();
                    showEmptyView();
                }
                else
                {
                    // Old messages from a silent update are hidden only when a non-empty result
                    // arrives. An empty result still goes to OnEmptyResult and showEmptyView.
                    if (silentUpdate)
                    {
                        view.HideAllMesages();
                    }
                    onLoadSuccess(result);
                }
            }
            catch (Exception e)
            {
                // Errors from silent updates are swallowed without any UI.
                if (!silentUpdate)
                { 
                    view.HideLoading();
                    view.OnError(e, dialogOnError);
                }
            }
        }
    }
}
