// Opens and closes the preset list of the editor's dropdown; choosing an option closes it.
window.openDropdown = () => {
    const menu = document.querySelector('.select-menu');
    menu.classList.toggle('active');
    menu.querySelectorAll('.option').forEach(option => option.onclick = () => menu.classList.remove('active'));
};
